/*
 * Runs the inventory panel that shows the belt and the backpack side by side. The view is bound to
 * both storages at construction and redrawn on every Attach. Refresh enables the action buttons
 * from the currently selected cell: use for consumables and food, split for stacks above one, and
 * remove for destructible items. Unlisten unregisters both storages from the SelectionManager and
 * fires the pause signal with false.
 */
using Acme.Gui.Interfaces;
using Containers;
using Containers.Models;
using Installers;
using Survival.Controllers;
using Survival.Views;
using Survival.Views.Panels;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public partial class InventoryManager : IBackpack, IPanel
    {
        private readonly UIInventoryPanel _view;
        private readonly IStorage _belt;
        private readonly IStorage _inventory;
        private readonly SelectionManager _selection;
        private readonly Pause _onPause;
        private readonly SaveGameManager _save;

        [Inject]
        public InventoryManager(UIInventoryPanel view, [Inject(Id = "belt")] IStorage belt,
            [Inject(Id = "backpack")] IStorage inventory, SelectionManager selection, Pause onPause,
            SaveGameManager save)
        {
            _view = view;
            _belt = belt;
            _inventory = inventory;
            _selection = selection;
            _onPause = onPause;
            _save = save;

            // Both storages are bound to the view once here, so Attach only needs to redraw.
            _view.SetBelt(_belt);
            _view.SetInventory(_inventory);
        }

        public string Uid
        {
            get { return "Inventory"; }
        }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            _view.Refresh();
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
            _selection.Unlisten(_view.Refresh);
            _selection.Unregister(_belt, _inventory);
            _view.Unlisten();
            // The pause signal is fired with false as the last teardown step.
            _onPause.Fire(false);
        }

        private void OnBelt(int index)
        {
            _selection.OnClick(index, _belt);
        }

        private void OnInventory(int index)
        {
            _selection.OnClick(index, _inventory);
        }

        private void Refresh()
        {
            _view.Refresh();

            // Selected is read after the view redraws, and button states follow it. A null
            // selection or an empty selected cell clears the selection.
            Cell selected = _selection.Selected;

            if (selected != null && selected.Thing != null)
            {
                // Use is offered only for Consumable or Food kinds. Split is offered only when
                // quantity is at least 2, so a single item cannot be split.
                _view.SetUse(selected.Thing.Kind == Things.Enums.ThingClass.Consumable
                             || selected.Thing.Kind == Things.Enums.ThingClass.Food);
                _view.SetSplit(selected.Quantity > 1);
                _view.SetRemove(selected.Thing.IsDesctructable);
            }
            else
            {
                _view.Deselect();
            }
        }
    }
}
