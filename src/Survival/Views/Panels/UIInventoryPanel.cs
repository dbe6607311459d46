/*
 * Shows the player's inventory and belt as drag containers and attaches two interactable
 * components to each cell, so the interface tree can address cells by id. SetInventory and SetBelt
 * must run before Awake, because Awake reads the storage cells in parallel with the display cells
 * to build those ids. Refresh redraws both containers, recomputes the ids on the same components
 * and fires UpdateInterfaceTree. Listen forwards the slot and button callbacks. SetUse, SetSplit
 * and SetRemove switch button highlights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Abstractions;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;
using Other;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.Panels
{
    public partial class UIInventoryPanel : AbstractPanel
    {
        [SerializeField]
        private Text _dublon;
       
        [SerializeField]
        private Text _inventoryFull;

        [SerializeField]
        private UIDragContainerDisplay _inventory;

        [SerializeField]
        private UIDragContainerDisplay _belt;

        [SerializeField]
        private UISimpleButton _use;

        [SerializeField]
        private UISimpleButton _split;

        [SerializeField]
        private UISimpleButton _remove;

        [SerializeField]
        private UIElement _useButton;

        [SerializeField]
        private UIElement _splitButton;

        [SerializeField]
        private UIElement _removeButton;

        [Inject]
        private InteractableSelecterInventory _selecterInventory;

        /// <summary>
        /// These lists run parallel to the display cells by index. They are filled once in Awake
        /// and reused by RefreshInteractable, which never adds or removes entries.
        /// </summary>
        private readonly List<InteractableComponentInventory> _interactableList;
        private readonly List<InteractableComponent> _inventorySimple;
        private readonly List<InteractableComponent> _beltSimple;
        
        [Inject]
        private UpdateInterfaceTree _interfaceTree;
        
        [Inject]
        private DiContainer _di;
        
        private Containers.IStorage _inventoryStorage;
        private Containers.IStorage _beltStorage;

        public UIInventoryPanel()
        {
            _interactableList = new List<InteractableComponentInventory>();
            _inventorySimple = new List<InteractableComponent>();
            _beltSimple = new List<InteractableComponent>();
        }
        
        private void Awake()
        {
            // Moves the injected selector under this panel, keeping its local layout. Making it
            // the last sibling draws it on top of the cells.
            _selecterInventory.transform.SetParent(transform,false);
            _selecterInventory.transform.SetAsLastSibling();
            
            InitializeInteractableInventory();
            InitializeInteractableBelt();
            
            // Fired only after every cell has its components, so the tree rebuild sees all of
            // them.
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

                var interactable = cell.gameObject.AddComponent<InteractableComponentInventory>();

                // The storage must have at least as many cells as the display, or this index goes
                // out of range.
                var item = _inventoryStorage.Cells[i];

                string itemId;
                // The id is "ToBelt" followed by the item's uid, or by the cell index when the
                // cell is empty. For example, empty cell 3 gets "ToBelt3". Every cell targets belt
                // cell 1, so the belt needs at least two cells.
                itemId = item.Thing != null ? $"ToBelt{item.Thing.Uid.Uid}" : $"ToBelt{i}";
                interactable.Set(itemId, _belt.Cells[1].transform);


                // When a drag ends on any belt cell, the cell's click action runs and the
                // selection is cleared on both the component and its flag.
                cell.ListenEndDrag(
                    interactable.OnStart, 
                    target =>
                    {
                        if (_belt.Cells.Any(f => f.gameObject == target))
                        {
                            interactable.OnClick();
                            interactable.Deselect();
                            interactable.IsSelected = false;    
                        }
                    });
                // Components created with AddComponent get their dependencies only through this
                // explicit Inject.
                _di.Inject(interactable);
                
                _interactableList.Add(interactable);


                var simpleInteractable = cell.gameObject.AddComponent<InteractableComponent>();
                // The simple component's id has no prefix: the item uid, or the index when the
                // cell is empty.
                itemId = item.Thing == null ? i.ToString() : item.Thing.Uid.Uid;
                simpleInteractable.SetComponentUid(itemId);
                _di.Inject(simpleInteractable);
                
                _inventorySimple.Add(simpleInteractable);
            }
        }


        /// <summary>
        /// Belt cells get fixed ids such as "inventory2". Their InteractableComponentInventory
        /// instances are not kept in a list, so RefreshInteractable never updates them.
        /// </summary>
        private void InitializeInteractableBelt()
        {
            var cellBeltCount = _belt.Cells.Count;
            for (var i = 0; i < cellBeltCount; i++)
            {
                var cell = _belt.Cells[i];
                var interactable = cell.gameObject.AddComponent<InteractableComponentInventory>();
                // All belt cells also target belt cell 1.
                interactable.Set($"inventory{i}", _belt.Cells[1].transform);

                _di.Inject(interactable);
                
                var simpleInteractable = cell.gameObject.AddComponent<InteractableComponent>();
                var item = _beltStorage.Cells[i];
                var itemId = item.Thing == null ? i.ToString() : item.Thing.Uid.Uid; 
                
                simpleInteractable.SetComponentUid(itemId);
                _di.Inject(simpleInteractable);
                _beltSimple.Add(simpleInteractable);
            }
        }
        
        /// <summary>
        /// Stored for the id lookups in Awake and RefreshInteractable, as well as passed to the
        /// display.
        /// </summary>
        public void SetInventory(Containers.IStorage storage)
        {
            _inventoryStorage = storage;
            _inventory.Initialize(storage);
        }
        
        public void SetBelt(Containers.IStorage storage)
        {
            _beltStorage = storage;
            _belt.Initialize(storage);
        }

        public void Listen(
            Action<int, Containers.IStorage> onInventory,
            Action<int, Containers.IStorage> onInventoryDrag,
            Action<int, Containers.IStorage> onBelt,
            Action<int, Containers.IStorage> onBeltDrag, 
            Action onUse, Action onSplit, 
            Action onRemove, 
            UIDragItem dragItem)
        {
            _inventory.Listen(onInventory, onInventoryDrag, dragItem);
            _belt.Listen(onBelt, onBeltDrag, dragItem);
            _use.Listen(onUse);
            _split.Listen(onSplit);
            _remove.Listen(onRemove);
        }

        public override void Unlisten()
        {
            _inventory.Unlisten();
            _belt.Unlisten();
            _use.Unlisten();
            _split.Unlisten();
            _remove.Unlisten();
        }

        public void SetDublon(int count)
        {
            _dublon.text = count.ToString();
        }

        public void Refresh()
        {
            _belt.Refresh();
            _inventory.Refresh();
            
            RefreshInteractable();
        }

        private void RefreshInteractable()
        {
            // Iterates by the list count from Awake, so the storage must still have at least that
            // many cells.
            var cellInventoryCount = _interactableList.Count;
            for (var i = 0; i < cellInventoryCount; i++)
            {
                var item = _inventoryStorage.Cells[i];
                var itemId = item.Thing != null ? item.Thing.Uid.Uid : i.ToString();
                
                var interactable = _interactableList[i];
                
                // Rebuilds the same "ToBelt" id format as initialization, so the id follows the
                // item when it moves between cells.
                interactable.Set($"ToBelt{itemId}", _belt.Cells[1].transform);

                var simpleInteractable = _inventorySimple[i];
                simpleInteractable.SetComponentUid(itemId);
            }
            
            // Only the simple belt ids are recomputed; the belt's inventory interactables keep
            // their fixed ids.
            var cellBeltCount = _beltSimple.Count;
            for (var i = 0; i < cellBeltCount; i++)
            {
                var item = _beltStorage.Cells[i];
                var itemId = item.Thing == null ? i.ToString() : item.Thing.Uid.Uid; 
                
                var simpleInteractable = _beltSimple[i];
                simpleInteractable.SetComponentUid(itemId);
            }
            
            // Notifies the interface tree that the ids may have changed.
            _interfaceTree.Fire();
        }
        
        public void SetUse(bool actual)
        {
            if (actual) _useButton.SetHighlight();
            else _useButton.SetDefault();
        }

        public void SetSplit(bool actual)
        {
            if (actual) _splitButton.SetHighlight();
            else _splitButton.SetDefault();
        }
        
        public void SetRemove(bool actual)
        {
            if (actual) _removeButton.SetHighlight();
            else _removeButton.SetDefault();
        }

        public void Deselect()
        {
            _useButton.SetDefault();
            _splitButton.SetDefault();
            _removeButton.SetDefault();
        }
        
        /// <summary>
        /// Uses activeSelf, so the result ignores whether a parent is inactive.
        /// </summary>
        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public void ShowInventoryFull(bool cond)
        {
            // Calls SetActive only when the requested state differs from the current one.
            if (_inventoryFull.gameObject.activeSelf == cond)
                return;
            _inventoryFull.gameObject.SetActive(cond);
        }
    }
}
