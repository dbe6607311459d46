/*
 * Base for station panels that take recipes, with an input grid, a timer, a speed-up button and a
 * collect button. Awake registers named containers ("Input" here, more in overrides), and the
 * first dot-separated segment of a storage uid picks the container a storage belongs to.
 * ContainerListen spawns one cell per storage slot with an injected interactable component.
 * Refresh copies storage cells into those widgets, OpenCraftWindow shows a recipe's ingredients as
 * backgrounds on the input cells, and ContainerUnlisten destroys the cells again. Subclasses call
 * the protected Listen to wire the buttons and store the drag item that later cells receive.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Containers;
using Containers.Models;
using InteractableInterface.Interfaces;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;
using Survival.Models;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.Panels
{
    public abstract partial class UIStationAbstractPanel : AbstractPanel
    {
        #region Fields

        [Header("----- Other Setting ------")]
        [SerializeField] private Text _headerLabel;
        [SerializeField] protected Text _timeLable;
        [SerializeField] protected UIDragItemCell _cellInputPrefab;
        [SerializeField] protected UIDragContainerDisplay _gridInput;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _speedUp;
        [SerializeField] private UISimpleInteractableButton _advertise;
        [SerializeField] private GameObject _noInternet;

        [Inject] private DiContainer _di;

        [Inject] private UpdateInterfaceTree _updateInterfaceTree;
        
        /// <summary>
        /// Keyed by the first segment of a storage uid; a uid such as "Input.3" maps to "Input".
        /// </summary>
        protected Dictionary<string, Container> _containers = new Dictionary<string, Container>();
        private UIDragItem _dragItem;

        protected partial class Container
        {
            /// <summary>
            /// Interactable[i] belongs to Cells[i]. ContainerListen sizes both to the storage's
            /// cell count, and ContainerUnlisten sets Cells back to null, which Refresh treats as
            /// nothing to draw.
            /// </summary>
            public IInteractableComponent[] Interactable;
            public UIDragItemCell[] Cells;
            public readonly UIDragItemCell CellPrefab;
            public readonly UIDragContainerDisplay CellsGrid;
            
            /// <summary>
            /// The private parameterless constructor forces every container to be created with a
            /// prefab and a grid, which ContainerListen needs to instantiate cells.
            /// </summary>
            private Container()
            {
            }

            public Container(UIDragItemCell cellPrefab, UIDragContainerDisplay cellsGrid)
            {
                CellPrefab = cellPrefab;
                CellsGrid = cellsGrid;
            }
        }

        #endregion

        /// <summary>
        /// Registration runs once per instance here; calling ContainerRegister again would throw on
        /// the duplicate key from Dictionary.Add.
        /// </summary>
        private void Awake()
        {
            ContainerRegister();
        }

        /// <summary>
        /// Overrides add their own keys, such as "Output", which ContainerListen checks for.
        /// </summary>
        public virtual void ContainerRegister()
        {
            _containers.Add("Input", new Container(_cellInputPrefab, _gridInput));
        }

        /// <summary>
        /// Cells keep the drag item that is stored when ContainerListen creates them, so this call
        /// has to come before ContainerListen for the cells to get it.
        /// </summary>
        protected void Listen(string headerLable, Action onCollect, UIDragItem dragItem, Action onSpeedUp)
        {
            _speedUp.Listen(onSpeedUp);
            
            _dragItem = dragItem;
            _headerLabel.text = headerLable;
            _advertise.Listen(onCollect);
        }

        /// <summary>
        /// The collect button stays listened either way; only its sprite switches between the
        /// active and inactive look.
        /// </summary>
        public void SetActiveCollect(bool active)
        {
            if (active)
            {
                _advertise.SetSpriteActive();
            }
            else
            {
                _advertise.SetSpriteDeactive();
            }
        }

        /// <summary>
        /// Reads the input container's Cells and Interactable, so ContainerListen must have run for
        /// the input storage. Cell i shows ingredient i's icon and amount. Cells past the
        /// ingredient count, or all cells for a null recipe, are hidden. Example: a recipe with 2
        /// ingredients and 4 input cells shows cells 0 and 1 and hides 2 and 3.
        /// </summary>
        public virtual void OpenCraftWindow(StationRecipe reciept)
        {
            var container = GetConteiner("Input");
            var cells = container.Cells;
            var length = cells.Length;

            for (var i = 0; i < length; i++)
            {
                var cell = cells[i];
                var interactable = container.Interactable[i];

                if (reciept != null && i < reciept.Consume.Length)
                {
                    var ing = reciept.Consume[i];

                    if (!cell.gameObject.activeSelf)
                    {
                        cell.gameObject.SetActive(true);
                    }
                    Debug.Log("[Station] Set background");
                    cell.SetBackground(ing.Item.Icon, ing.Amount.ToString());

                    // The uid becomes "Input" plus the ingredient thing's uid, replacing the index
                    // uid that ContainerListen assigned.
                    interactable.SetComponentUid("Input" + ing.Thing.Uid);
                }
                else
                {
                    cell.gameObject.SetActive(false);
                }
            }

            // Fires the interface-tree update signal once all cells and uids have changed.
            _updateInterfaceTree.Fire();
        }

        public override void Unlisten()
        {
            _speedUp.Unlisten();
            _advertise.Unlisten();
        }

        /// <summary>
        /// Having no internet overrides show: the notice appears and the speed-up button is hidden
        /// whatever show says.
        /// </summary>
        public virtual void ShowButtonSpeedUp(bool show, bool noInternet)
        {
            if (noInternet)
            {
                _noInternet.SetActive(true);
                _speedUp.gameObject.SetActive(false);
            }
            else
            {
                _noInternet.SetActive(false);
                _speedUp.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// The key is the uid's first non-empty segment. Storages whose key is unregistered, or
        /// whose container has no cells built, are ignored. Only the shorter of the two cell counts
        /// is drawn, so extra widgets keep their old content.
        /// </summary>
        public virtual void Refresh(IStorage storage)
        {
            var key = storage.Uid.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
            var container = GetConteiner(key);
            
            if (container == null || container.Cells == null)
            {
                return;
            }
            
            for (var i = 0; i < storage.Cells.Length && i < container.Cells.Length; i++)
            {
                Refresh(storage.Cells[i], container.Cells[i]);
            }
        }

        /// <summary>
        /// An empty cell clears its widget. Otherwise the icon and quantity are set with a zero
        /// third argument, and the cell's selection state is copied to the widget.
        /// </summary>
        private static void Refresh(Cell cell, UIDragItemCell widget)
        {
            if (cell.Thing == null)
            {
                widget.Clear();

                return;
            }

            widget.Set(cell.Thing.Icon, cell.Quantity.ToString(), 0.0f);

            if (cell.Selected)
            {
                widget.Select();
            }
            else
            {
                widget.Deselect();
            }
        }

        public virtual void Set(long time)
        {
            _timeLable.text = Format(time);
        }
        
        /// <summary>
        /// Takes seconds. Under one minute it shows plain seconds; otherwise minutes:seconds with
        /// two-digit seconds. Examples: 45 gives "45", 125 gives "2:05", 600 gives "10:00".
        /// </summary>
        protected virtual string Format(long time)
        {
            long m = time / 60;
            long s = time % 60;

            if (m == 0)
            {
                return s.ToString();
            }
            else
            {
                return m + ":" + (s >= 10 ? s.ToString() : "0" + s);
            }
        }

        /// <summary>
        /// Builds one cell per storage slot under the container's grid. Cells for the "Output" key
        /// get the output interactable, and any other key gets the input one. Each interactable's
        /// uid starts as its slot index.
        /// </summary>
        public virtual void ContainerListen(Action<int, IStorage> onClick, Action<int, IStorage> onDrag, IStorage storage)
        {
            var key = storage.Uid.Split('.')[0];
            
            var container = GetConteiner(key);

            var length = storage.Cells.Length;
            container.Cells = new UIDragItemCell[length];
            container.Interactable = new IInteractableComponent[length];
            
            for (var i = 0; i < length; i++)
            {
                var index = i;

                var instance = Instantiate(container.CellPrefab, container.CellsGrid.transform);
                var cell = instance.GetComponent<UIDragItemCell>();
                
                IInteractableComponent interactable;
                
                if(key == "Output")
                {
                    interactable = instance.gameObject.AddComponent<InteractableComponentStationOutput>();
                }
                else
                {
                    interactable = instance.gameObject.AddComponent<InteractableComponentStationInput>();
                }
                
                // AddComponent creates the component outside the Zenject container, so its
                // injected members are filled here explicitly.
                _di.Inject(interactable);

                interactable.SetComponentUid(i.ToString());
                cell.Listen(index, onClick, onDrag, _dragItem, storage);

                container.Cells[i] = cell;
                container.Interactable[i] = interactable;
            }
            
            _updateInterfaceTree.Fire();
        }

        /// <summary>
        /// Unlistens each cell and destroys its GameObject, which also removes the interactable
        /// added to it. Clearing Cells makes Refresh skip this container until ContainerListen runs
        /// again.
        /// </summary>
        public virtual void ContainerUnlisten(IStorage storage)
        {
            var key = storage.Uid.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
            
            var container = GetConteiner(key);

            foreach (var cell in container.Cells)
            {
                cell.Unlisten();
                Destroy(cell.gameObject);
            }

            container.Cells = null;
        }

        /// <summary>
        /// Returns null for an unregistered key instead of letting the dictionary indexer throw.
        /// </summary>
        protected Container GetConteiner(string uid)
        {
            if (!_containers.ContainsKey(uid))
            {
                return null;
            }

            return _containers[uid];
        }
    }
}
