/*
 * Runs the player info panel, whose four equipment slots take a hat, cape, pants and boots, and
 * routes its clicks and drags into the shared SelectionManager. Listen installs a take filter and
 * a put filter on that manager, each of which only limits moves that touch the equipment storage.
 * Unlisten removes the same callbacks. Refresh redraws the player's level, health, hunger and
 * thirst whenever the selection manager reports a change. Eating something with a positive hunger
 * or thirst effect starts the matching bar animation.
 */
using Acme.Gui.Interfaces;
using Acme.Localization.Models;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Widgets;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public partial class InventoryInfoManager : IBackpack, IPanel
    {
        private readonly UIInventoryInfoPanel _view;
        private readonly SaveGameManager _save;
        private readonly PlayerStatus _status;
        private readonly SelectionManager _selectionManager;
        private readonly UIDragItem _dragItem;
        private readonly IStorage _equipment;
        private readonly IStorage _backpack;
        private readonly IStorage _belt;
        private readonly Consume _consume;
        private readonly EventMessage _eventMessage;

        [Inject]
        public InventoryInfoManager(UIInventoryInfoPanel view, SaveGameManager save, PlayerStatus status,
            SelectionManager selectionManager, UIDragItem dragItem, [Inject(Id = "equipment")] IStorage equipment,
            [Inject(Id = "backpack")] IStorage backpack, [Inject(Id = "belt")] IStorage belt, Consume consume,
            EventMessage eventMessage)
        {
            _view = view;
            _save = save;
            _status = status;
            _selectionManager = selectionManager;
            _dragItem = dragItem;
            _equipment = equipment;
            _backpack = backpack;
            _belt = belt;
            _consume = consume;
            _eventMessage = eventMessage;

            // The view is bound to the equipment storage once, at construction, so Listen and
            // Unlisten never rebind it.
            _view.SetEquipment(_equipment);
        }

        public string Uid
        {
            get { return "InventoryInfo"; }
        }

        /// <summary>
        /// Decides whether an equipment cell may be taken from or clicked. An empty cell is
        /// refused. A filled cell passes only if its kind matches the fixed slot order hat 0, cape
        /// 1, pants 2, boots 3. For example, a Cape at index 1 passes and a Cape at index 3 fails.
        /// Any kind outside those four is refused, and cells of every other storage pass.
        /// </summary>
        private bool Filter(Cell cell, int index, CellContainer container)
        {
            if (container != null && container.Storage == _equipment)
            {
                if (cell == null || cell.Thing == null)
                {
                    return false;
                }

                switch (cell.Thing.Kind)
                {
                    case Things.Enums.ThingClass.Hat:
                        return index == 0;
                    case Things.Enums.ThingClass.Cape:
                        return index == 1;
                    case Things.Enums.ThingClass.Pants:
                        return index == 2;
                    case Things.Enums.ThingClass.Boots:
                        return index == 3;
                }

                return false;
            }

            return true;
        }

        private void OnConsume(Things.Models.Item item)
        {
            // Only positive effects animate, so an item with zero or negative hunger or thirst
            // leaves that bar still.
            if (item.OnConsume.Hunger > 0)
            {
                _view.StartHungerAnimation();
            }

            if (item.OnConsume.Thirst > 0)
            {
                _view.StartThirstAnimation();
            }
        }

        /// <summary>
        /// Decides whether an item may be put into a cell. An empty equipment cell accepts
        /// anything, which is the opposite of Filter. A filled one is checked by slot index against
        /// the same hat, cape, pants, boots order, and indexes past 3 are refused. Backpack cells
        /// and any other storage always accept.
        /// </summary>
        private bool PutFilter(Cell cell, int index, CellContainer container)
        {
            if (container != null)
            {
                if (container.Storage == _equipment)
                {
                    if (cell == null || cell.Thing == null)
                    {
                        return true;
                    }

                    switch (index)
                    {
                        case 0:
                            return Things.Enums.ThingClass.Hat == cell.Thing.Kind;
                        case 1:
                            return Things.Enums.ThingClass.Cape == cell.Thing.Kind;
                        case 2:
                            return Things.Enums.ThingClass.Pants == cell.Thing.Kind;
                        case 3:
                            return Things.Enums.ThingClass.Boots == cell.Thing.Kind;
                    }

                    return false;
                }

                if (container.Storage == _backpack)
                {
                    return true;
                }
            }

            return true;
        }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            // Refresh is subscribed before the equipment storage is registered, so later selection
            // changes redraw the panel. Unlisten removes these in the same set.
            _selectionManager.Listen(Refresh);
            _selectionManager.Register(_equipment);
            _selectionManager.PutFilter(PutFilter);
            _selectionManager.Filter(Filter);
            // The view's click and drag callbacks both call back into this class, which sends them
            // to the selection manager against the equipment storage.
            _view.Listen(OnInventory, OnInventoryDrag, _dragItem);
            _consume.Listen(OnConsume);
        }

        public void Unlisten()
        {
            _selectionManager.Unlisten(Refresh);
            _selectionManager.Unregister(_equipment);
            _selectionManager.Unfilter(Filter);
            _selectionManager.PutUnfilter(PutFilter);
            _view.Unlisten();
            // A ZenjectException thrown while unsubscribing from the consume signal is logged and
            // not rethrown. Every earlier teardown step has already run by then.
            try
            {
                _consume.Unlisten(OnConsume);
            }
            catch (ZenjectException e)
            {
                Debug.LogError("[InventoryManager.Unlisten] Error Unlisten OnConsume");
            }
        }

        private void OnInventory(int index, IStorage storage)
        {
            // The storage argument from the view is ignored, and the click is always applied to
            // the equipment storage.
            _selectionManager.OnClick(index, _equipment);
        }

        private void OnInventoryDrag(int index, IStorage storage)
        {
            _selectionManager.OnDrag(index, _equipment);
        }

        private void Refresh()
        {
            // Level is shown one-based, so a saved level 0 reads as 1. Health is passed as its raw
            // normalized fraction with a fixed 100. Hunger and thirst become whole percentages by
            // truncation, so 0.456 becomes 45.
            _view.Set("Player", _save.GetPlayer().Level + 1, _status.Health.Normalized(), 100,
                (int) (_status.Hunger.Normalized() * 100f),
                (int) (_status.Thirst.Normalized() * 100f));
            _view.Refresh();
        }
    }
}
