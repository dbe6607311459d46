/*
 * Runs a crafting station with two views, a recipe list and a craft view, swapped by toggling
 * _recipiesPanel and _stationPanel. Listen stores the backpack storage, the recipes and the
 * selection callback; OpenRecipiesPanel reads them, so Listen must come first. OpenRecipiesPanel
 * builds or reuses one UIRecipieCell per recipe and marks whether it can be crafted from the
 * backpack cells. Refresh rechecks that while the list is open. OpenCraftWindow shows a recipe's
 * first result in the "Output" container that ContainerRegister adds.
 */
namespace Survival.Views.Panels
{
    using System;
    using Acme.Localization;
    using InteractableInterface.Interfaces;
    using InteractableInterface.Signals;
    using InteractableInterface.StandartView;
    using Models;
    using Containers;
    using Things.Models;
    using UnityEngine;
    using UnityEngine.UI;
    using Widgets;
    using Zenject;

    public partial class UIManufacturePanel : UIStationAbstractPanel
    {
        private IStorage _backpackStorage;
        private StationRecipe[] _recipies;

        #region INSPECTOR

        [SerializeField] private GridLayoutGroup _gridReciepts;

        [SerializeField] private ScrollRect _dragScroll;

        private string _currentRecipies;

        [SerializeField] private Text _timer;
        [SerializeField] private Slider _progress;

        [SerializeField] private GameObject _recipiesPanel;
        [SerializeField] private GameObject _stationPanel;
        [SerializeField] private UIRecipieCell _recieptIcon;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _reciepts;
        [SerializeField] private UIDragItemCell _cellOutputPrefab;
        [SerializeField] private UIDragContainerDisplay _gridOutput;

        /// <summary>
        /// A pool of recipe cells reused across openings. It grows when there are more recipes but
        /// never shrinks; unused entries are hidden.
        /// </summary>
        private UIRecipieCell[] _stationRecipies;

        [Inject] private UpdateInterfaceTree _updateInterfaceTree;
        [Inject] private DiContainer _container;

        #endregion

        public UIManufacturePanel()
        {
        }

        public bool RecipieWindowOpen
        {
            get
            {
                // Returns false instead of throwing when reading the panel's state raises
                // NullReferenceException.
                try
                {
                    return _recipiesPanel.activeSelf;
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }
        }

        public void Listen(string headerLable, IStorage backpackStorage, StationRecipe[] recipies,
            System.Action onRecipes, System.Action onSpeedUp, System.Action onCollect,
            Action<int> onRecieptSelect, UIDragItem dragItem)
        {
            // The base overload handles the header, collect, drag item and speed-up.
            Listen(headerLable, onCollect, dragItem, onSpeedUp);

            _reciepts.Listen(onRecipes);
            _backpackStorage = backpackStorage;
            _recipies = recipies;
            // The callback receives the recipe's position in _recipies.
            _onRecieptSelect = onRecieptSelect;
        }

        public override void ContainerRegister()
        {
            base.ContainerRegister();
            // OpenCraftWindow looks this container up by the "Output" key.
            this._containers.Add("Output", new Container(this._cellOutputPrefab, this._gridOutput));
        }

        public override void Unlisten()
        {
            _reciepts.Unlisten();
            UnlistenRecipies();
            base.Unlisten();
        }

        private void UnlistenRecipies()
        {
            if (_stationRecipies == null)
            {
                return;
            }

            foreach (var item in _stationRecipies)
            {
                if (item != null)
                {
                    item.Unlisten();
                }
            }
        }

        public void OpenRecipiesPanel()
        {
            _recipiesPanel.SetActive(true);
            _stationPanel.SetActive(false);

            // The first opening sizes the pool to the recipe count. Later openings grow it with
            // Array.Resize, which keeps the cells already made.
            if (_stationRecipies == null)
            {
                _stationRecipies = new UIRecipieCell[_recipies.Length];
            }

            if (_recipies.Length > _stationRecipies.Length)
            {
                Array.Resize(ref _stationRecipies, _recipies.Length);
            }

            var i = 0;
            foreach (var recipe in _recipies)
            {
                var cell = _stationRecipies[i];
                if (cell == null)
                {
                    // Only the first result drives the uid, formed as "Recipe" followed by that
                    // thing's uid.
                    var output = recipe.Result[0];

                    // Instantiated through the DI container under the grid, so the new cell's
                    // injections are filled.
                    var instance = _container.InstantiatePrefab(_recieptIcon, _gridReciepts.transform);

                    cell = instance.GetComponent<UIRecipieCell>();
                    cell.Set(recipe, recipe.CanCreate(_backpackStorage.Cells));
                    cell.InteractableComponent.SetComponentUid("Recipe" + output.Thing.Uid);

                    // j copies i because i is declared outside the loop; a lambda capturing i
                    // would report its final value for every cell.
                    var j = i;
                    cell.Listen(() => _onRecieptSelect.Invoke(j));
                }
                else
                {
                    var output = recipe.Result[0];

                    cell.Set(recipe, recipe.CanCreate(_backpackStorage.Cells));
                    cell.InteractableComponent.SetComponentUid("Recipe" + output.Thing.Uid);
                    var j = i;
                    cell.Listen(() => _onRecieptSelect.Invoke(j));
                    cell.gameObject.SetActive(true);
                }
                _stationRecipies[i] = cell;

                i++;
            }

            // Hides leftover pooled cells; with 5 cached cells and 3 recipes, indices 3 and 4 are
            // hidden.
            if (i < _stationRecipies.Length)
            {
                for (var j = i; j < _stationRecipies.Length; j++)
                {
                    var item = _stationRecipies[j];
                    item.gameObject.SetActive(false);
                }
            }
        }

        public void Refresh()
        {
            try
            {
                if (RecipieWindowOpen)
                {
                    var i = 0;
                    foreach (var recipe in _recipies)
                    {
                        // Expects one pooled cell per recipe, as built by OpenRecipiesPanel. A
                        // null reference is logged instead of thrown.
                        _stationRecipies[i++].CanCreate(recipe.CanCreate(_backpackStorage.Cells));
                    }
                }
            }
            catch (NullReferenceException)
            {
                Debug.LogError("[UIManufacturePanel][Refresh] Null exception");
            }
        }

        public override void OpenCraftWindow(StationRecipe reciept)
        {
            _recipiesPanel.SetActive(false);
            _stationPanel.SetActive(true);

            base.OpenCraftWindow(reciept);

            var container = GetConteiner("Output");

            // The first cell and interactable of the output container show the first result's
            // icon, amount and an "Output"-prefixed uid. A null recipe leaves them unchanged.
            var cell = container.Cells[0];
            var interactable = container.Interactable[0];

            if (reciept != null)
            {
                var output = reciept.Result[0];

                cell.SetBackground(output.Item.Icon, output.Amount.ToString());
                interactable.SetComponentUid("Output" + output.Thing.Uid);
            }
        }

        public void Set(long time, float progress)
        {
            // Format comes from the base panel.
            _timer.text = Format(time);
            _progress.value = progress;
        }

        private Action<int> _onRecieptSelect;

        public void HideRecipiesButton()
        {
            _reciepts.gameObject.SetActive(false);
        }

        public void ShowRecipiesButton()
        {
            // Only this method checks for a missing button.
            if (_reciepts == null)
            {
                return;
            }

            _reciepts.gameObject.SetActive(true);
        }
    }
}
