/*
 * Shows a single inventory container with a button that buys more cells, and a scroll helper.
 * SetInventory must run before Awake, because Awake reads the storage to give each cell an
 * InteractableComponentInventory and an InteractableComponent. Only the simple components get ids,
 * taken from the item uid or the cell index. Refresh recomputes those ids and fires
 * UpdateInterfaceTree. The cost overload reinitializes the display from the given storage and
 * updates the cost label. SetButtonVisible toggles the buy button and resizes the fitter to match.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public partial class UIInventoryPanelExtendable : AbstractPanel
{
    [SerializeField]
    private Text _cost;

    [SerializeField]
    private UIDragContainerDisplay _inventory;

    [SerializeField]
    private UISimpleButton _buyCells;

    [SerializeField]
    private NewInventorySizeFitter _fitter;

    [SerializeField]
    private ScrollToObject _scroll;

    [Inject]
    private InteractableSelecterInventory _selecterInventory;

    /// <summary>
    /// Parallel to the display cells by index; filled once in Awake.
    /// </summary>
    private readonly List<InteractableComponentInventory> _interactableList;
    private readonly List<InteractableComponent> _inventorySimple;
    
    [Inject]
    private UpdateInterfaceTree _interfaceTree;
    
    [Inject]
    private DiContainer _di;
    
    private Containers.IStorage _inventoryStorage;

    public UIInventoryPanelExtendable()
    {
        _interactableList = new List<InteractableComponentInventory>();
        _inventorySimple = new List<InteractableComponent>();
    }
    
    private void Awake()
    {
        // Keeps the selector's local layout under this panel and draws it above the cells as the
        // last sibling.
        _selecterInventory.transform.SetParent(transform,false);
        _selecterInventory.transform.SetAsLastSibling();
        
        InitializeInteractableInventory();
        
        _interfaceTree.Fire();
    }

    public void SetBlink(bool cond, int index)
    {
        _inventory.Cells[index].SetBlink(cond);
    }

    private void InitializeInteractableInventory()
    {
        var cellInventoryCount = _inventory.Cells.Count;
        for (var i = 0; i < cellInventoryCount; i++)
        {
            var cell = _inventory.Cells[i];

            // This component is injected and listed, but no id or drag handler is set on it here.
            var interactable = cell.gameObject.AddComponent<InteractableComponentInventory>();

            // The storage needs at least as many cells as the display.
            var item = _inventoryStorage.Cells[i];

            // Components added at runtime receive their dependencies only through Inject.
            _di.Inject(interactable);
            
            _interactableList.Add(interactable);


            var simpleInteractable = cell.gameObject.AddComponent<InteractableComponent>();
            var itemId = item.Thing == null ? i.ToString() : item.Thing.Uid.Uid;
            simpleInteractable.SetComponentUid(itemId);
            _di.Inject(simpleInteractable);
            
            _inventorySimple.Add(simpleInteractable);
        }
    }
    
    public void SetInventory(Containers.IStorage storage)
    {
        _inventoryStorage = storage;
        _inventory.Initialize(storage);
    }
    
    public void Listen(
        Action<int, Containers.IStorage> onInventory,
        Action<int, Containers.IStorage> onInventoryDrag, 
        Action onBuy,
        UIDragItem dragItem)
    {
        _inventory.Listen(onInventory, onInventoryDrag, dragItem);
        _buyCells.Listen(onBuy);
        // Each Listen also scrolls the view to object 1.
        _scroll.MoveToObject(1);
    }

    public override void Unlisten()
    {
        _inventory.Unlisten();
        _buyCells.Unlisten();
    }

    public void Refresh()
    {
        _inventory.Refresh();
        RefreshInteractable();
    }
    
    /// <summary>
    /// This overload does not replace `_inventoryStorage`, so RefreshInteractable still reads ids
    /// from the storage given to SetInventory.
    /// </summary>
    public void Refresh(int cost, Containers.IStorage storage)
    {
        _inventory.Initialize(storage);
        _cost.text = cost.ToString();

        Refresh();
    }

    public void SetButtonVisible(bool cond)
    {
        _buyCells.gameObject.SetActive(cond);
        // Reserves 80 units of height for the button while it is visible and none while it is
        // hidden.
        var height = cond ? 80f : 0;
        _fitter.Refresh(height);
    }
    
    private void RefreshInteractable()
    {
        var cellInventoryCount = _interactableList.Count;
        // The loop count is the list size from Awake, so cells added later get no simple component
        // or id.
        for (var i = 0; i < cellInventoryCount; i++)
        {
            var item = _inventoryStorage.Cells[i];
            var itemId = item.Thing == null ? i.ToString() : item.Thing.Uid.Uid; 
            
            var simpleInteractable = _inventorySimple[i];
            simpleInteractable.SetComponentUid(itemId);
        }
        
        // Rebuilds the interface tree after the ids change.
        _interfaceTree.Fire();
    }
}
