/*
 * Runs the backpack inventory panel, whose number of cells can be bought up to a limit. Listen
 * wires the view, selection and signals, pauses the game and works out the next upgrade from the
 * "Backpack" model in the settings; Unlisten undoes the same steps. Buying checks the player's
 * Dublon count and asks for confirmation, then resizes through the containers factory and deducts
 * the cost. Low-status signals make food cells that restore hunger or thirst blink, until a
 * consumption or a false condition clears them. Attach must run before Listen and OnBuy, because
 * it loads _player.
 */
using System;
using System.Collections.Generic;
using Things.Enums;
using UnityEngine;
using Acme.Gui.Controllers;
using Zenject;
using Acme.Gui.Interfaces;
using Containers;
using Containers.Controllers;
using UnityEngine.Events;
using Time = UnityEngine.Time;

using Survival.Components;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Drag;
using Survival.Windows;
using Survival.Windows.Panels;
using Things.Models;
using Survival.Signals;
using Installers;

namespace Survival.Widgets
{
    public partial class DragInventoryManagerExtendable : IBackpack, IPanel
    {
        private readonly UIInventoryPanelExtendable _view;
        private readonly IStorage _inventory;
        private readonly SelectionManager _selection;
        private readonly Pause _onPause;
        private readonly UIDragItem _dragItem;
        private readonly LowStatusSignal _lowStatus;
        private readonly Consume _onConsume;
        private readonly ExtendableBackpackSettings _settings;
        private readonly InventoryInfoManagerNEW _inventoryManager;
        private readonly PlayerManager _playerManager;
        private readonly ContainersFactory _containersFactory;
        private readonly Transitions _transitions;
        private string _statusUid;
        private int _nextSize;
        private int _nextCost;
        /// <summary>
        /// Player save data loaded in Attach; OnBuy reads its Dublon count and Next lowers it.
        /// </summary>
        private Save.Models.PlayerJson _player;

        public partial class Transitions
        {
            /// <summary>
            /// Open signals for an alert that takes a message key, and for a yes/no popup that
            /// takes a message key paired with an action.
            /// </summary>
            public readonly Acme.Gui.Signals.OpenSignal<AlertPopupManager, string> Alert;
            public readonly Acme.Gui.Signals.OpenSignal<YesNoPopupManager, KeyValuePair<string, Action>> Next;

            public Transitions(WindowsController window)
            {
                Alert = window.Window<AlertPopupManager, string>();
                Next = window.Window<YesNoPopupManager, KeyValuePair<string, Action>>();
            }
        }

        [Inject]
        public DragInventoryManagerExtendable(
            UIInventoryPanelExtendable view,
            [Inject(Id = "backpack")] IStorage inventory,
            SelectionManager selection,
            Pause onPause,
            UIDragItem dragItem,
            LowStatusSignal lowStatus,
            Consume onConsume,
            PlayerManager playerManager,
            InventoryInfoManagerNEW inventoryManager,
            ContainersFactory containersFactory,
            Transitions transitions, ExtendableBackpackSettings setting
            )
        {
            this._view = view;
            this._inventory = inventory;
            this._selection = selection;
            this._onPause = onPause;
            this._dragItem = dragItem;
            this._lowStatus = lowStatus;
            this._onConsume = onConsume;
            this._settings = setting;
            this._inventoryManager = inventoryManager;
            this._playerManager = playerManager;
            this._containersFactory = containersFactory;
            this._transitions = transitions;
            this._view.SetInventory(this._inventory);
            // An empty status uid means nothing is blinking; ResetBlink and OnInventoryDrag test
            // for it.
            this._statusUid = string.Empty;
        }

        public void ResetBlink()
        {
            if (this._statusUid == string.Empty)
                return;

            for (int i = 0; i < _inventory.Cells.Length; ++i)
            {
                _view.SetBlink(false, i);
            }
           
            this._statusUid = string.Empty;
        }

        private void Blink(bool cond, string statusUid)
        {
            // An empty uid is ignored and a false condition clears all blinking. Only "Hunger" and
            // "Thirst" change cells; any other uid is stored but lights nothing.
            if (statusUid == string.Empty)
                return;

            if (!cond)
            {
                this.ResetBlink();
                return;
            }

            this._statusUid = statusUid;
            if (_statusUid == "Hunger")
            {
                for (int i = 0; i < _inventory.Cells.Length; ++i)
                {
                    // A cell blinks only if it holds food with a positive hunger value; every
                    // other cell is switched off, so the blinking follows the items after they
                    // move.
                    if(_inventory.Cells[i].Thing != null && _inventory.Cells[i].Thing.Kind == ThingClass.Food && _inventory.Cells[i].Thing.OnConsume.Hunger > 0)
                    {
                        _view.SetBlink(true, i);
                    } else
                    {
                        _view.SetBlink(false, i);
                    }
                }
            }

            if (_statusUid == "Thirst")
            {
                for (int i = 0; i < _inventory.Cells.Length; ++i)
                {
                    if (_inventory.Cells[i].Thing != null && _inventory.Cells[i].Thing.Kind == ThingClass.Food && _inventory.Cells[i].Thing.OnConsume.Thirst > 0)
                    {
                        _view.SetBlink(true, i);
                    }
                    else
                    {
                        _view.SetBlink(false, i);
                    }
                }
            }
        }


        public string Uid { get { return "DragInventoryExtendable"; } }

        public void Attach(Transform parent)
        {
            this._view.Attach(parent);
            // _nextCost holds the value from the last RefreshNext, or 0 before the first one.
            this._view.Refresh(this._nextCost, _inventory);
            _player = _playerManager.GetPlayerJson();

        }

        public void Detach()
        {
            this._view.Detach();
        }

        public void Listen()
        {
            Debug.Log("[DragInventoryManager] <color=green>Listen</color>");

            this._selection.Listen(Refresh);
            this._selection.Register(_inventory);
            this._view.Listen(OnInventoryClick, OnInventoryDrag, OnBuy, this._dragItem);
            this._selection.Deselect();
            this._onPause.Fire(true);
            this._lowStatus.Listen(Blink);
            this._onConsume.Listen(OnConsume);
            // RefreshNext runs before this Refresh so that the view shows the current upgrade cost
            // and button state.
            RefreshNext();
            this._view.Refresh(this._nextCost, _inventory);
            Debug.Log("Количество дублонов - " + _player.Dublon);
        }

        public void Unlisten()
        {
            Debug.Log("[DragInventoryManager] <color=red>Unlisten</color>");

            this._selection.Unlisten(Refresh);
            this._selection.Unregister(_inventory);
            this._view.Unlisten();
            this._onPause.Fire(false);
            this._lowStatus.Unlisten(Blink);
            this._onConsume.Unlisten(OnConsume);
        }

        /// <summary>
        /// Проверяет возможность расширения и расчитывает стоимость
        /// </summary>
        private void RefreshNext()
        {
            // At or above the size of the last level the buy button is hidden, and _nextSize and
            // _nextCost keep their old values. Otherwise Next fills them; for example, 15 cells
            // with levels 10, 15 and 20 gives a next size of 20.
            if(this._inventory.Cells.Length >= this._settings.MaxSize("Backpack"))
            {
                this._view.SetButtonVisible(false);
                return;
            }
            this._view.SetButtonVisible(true);
            this._settings.Next("Backpack", this._inventory.Cells.Length, out this._nextSize, out this._nextCost);
        }

        /// <summary>
        /// Запуск диалогового окна
        /// </summary>
        private void OnBuy()
        {
            // Next is only handed to the popup here; the resize happens when that action is
            // invoked.
            if (this._player.Dublon >= this._nextCost)
            {
                this._transitions.Next.Fire(new KeyValuePair<string, System.Action>("ReallyWantToExtend", Next));
            }
            else
            {
                this._transitions.Alert.Fire("NotEnoughDublons");
            }
        }

        /// <summary>
        /// Расширение и обновление данных
        /// </summary>
        private void Next()
        {
            // The cost deducted is the one computed before the resize; RefreshNext then works out
            // the following level from the inventory's cell count.
            this._containersFactory.Resize(this._nextSize);
            this._player.Dublon -= _nextCost;
            RefreshNext();
            this._view.Refresh(_nextCost, _inventory);
            this._inventoryManager.RefreshDublons();
        }

        private void OnConsume(Item item)
        {
            this.ResetBlink();
        }


        private void OnInventoryClick(int index, IStorage storage)
        {
            this._selection.OnClick(index, storage);
        }

        private void OnInventoryDrag(int index, IStorage storage)
        {
            this._selection.OnDrag(index, storage);
            // After a drag, an active status is applied again so the blinking moves with the
            // items.
            if (this._statusUid != string.Empty)
            {
                this.Blink(true, _statusUid);
            }
        }

        public void Refresh()
        {
            // Calls both view refreshes: the first passes the upgrade cost and the inventory, the
            // second takes no arguments.
            this._view.Refresh(this._nextCost, _inventory);
            this._view.Refresh();
        }
    }
}
