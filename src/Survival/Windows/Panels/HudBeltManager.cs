/*
 * Runs the belt quick-slot bar: it turns cell taps into container selection and fires the
 * construction-placement signal for building items. The constructor subscribes to pause, swim,
 * reset-building and hide-belt signals, and a level unload drops the hide-belt and unload
 * subscriptions. Listen and Unlisten are guarded by _listen; they toggle storage-change refreshes
 * and view input, and the hide-belt signal routes through them. OnBelt(Item) only records a
 * pending item, which the next unpaused, non-swimming Listen selects.
 */
using Acme.Gui.Interfaces;
using Construct.Model;
using Containers.Controllers;
using Survival.Views.Panels;
using Things.Enums;
using Things.Models;
using UnityEngine;

namespace Survival.Windows.Panels
{
	public partial class HudBeltManager : IHud, IPanel
	{
		private readonly UIHudBeltPanel _view;
		private readonly CellContainer _belt;
		private readonly Signals.HideBeltBar _onHideBeltBar;
		private readonly Installers.Pause _onPause;
		private readonly Signals.Swimming _onSwimming;
		private readonly Signals.ResetBuilding _onResetBuilding;
		private readonly FindConstructionPlace _findConstructionPlace;
		private readonly LoadLevelManager.Signals.UnloadLevel _unloadLevel;
		private bool _isPause;
		private bool _isSwim;
		private bool _listen;
		/// <summary>
		/// Index of the remembered selected cell; -1 means none.
		/// </summary>
		private int _itemSelected = -1;
		/// <summary>
		/// Item waiting to be selected on the next Listen.
		/// </summary>
		private Item _needSelect;

		public HudBeltManager(
			UIHudBeltPanel view,
			CellContainer belt, Signals.HideBeltBar onHideBeltBar,
			Installers.Pause onPause,
			Signals.Swimming onSwimming,
			Signals.ResetBuilding onResetBuilding,
			FindConstructionPlace findConstructionPlace,
			LoadLevelManager.Signals.UnloadLevel unloadLevel)
		{
			_view = view;
			_belt = belt;
			_onHideBeltBar = onHideBeltBar;

			_onPause = onPause;
			_onSwimming = onSwimming;
			_onResetBuilding = onResetBuilding;

			_findConstructionPlace = findConstructionPlace;
			_unloadLevel = unloadLevel;

			_view.Initialize(_belt.Storage);

			_onPause.Listen(b => _isPause = b);
			_onSwimming.Listen(b => _isSwim = b);
			_onResetBuilding.Listen(Refresh);
			_onHideBeltBar.Listen(OnHideBeltBar);

			// On unload, Dispose drops the hide-belt and unload subscriptions.
			_unloadLevel.Listen(Dispose);
		}

		public string Uid
		{
			get { return "Belt"; }
		}

		private void Dispose()
		{
			_onHideBeltBar.Unlisten(OnHideBeltBar);
			_unloadLevel.Unlisten(Dispose);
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
			if (_listen)
			{
				return;
			}

			_listen = true;
			Debug.Log("[BeltManager] <color=green>Listen</color>");

			_belt.Storage.Listen(Refresh);

			_view.Listen(OnBelt);

			// While paused or swimming, Listen still subscribes but leaves the bar hidden and the
			// selection unchanged.
			if (_isPause)
			{
				return;
			}

			if (_isSwim)
			{
				return;
			}

			_view.OnHideBeltBar(false);

			// Restores the previous index or the pending item; ItemIndexOf gives -1 for an item
			// not in the belt, which clears the selection.
			if (_needSelect == null)
			{
				OnBelt(_itemSelected);
			}
			else
			{
				OnBelt(ItemIndexOf(_needSelect));
				_needSelect = null;
			}

			Refresh();
		}

		public void Unlisten()
		{
			if (!_listen)
			{
				return;
			}

			_listen = false;
			Debug.Log("[BeltManager] <color=red>Unlisten</color>");

			_belt.Storage.Unlisten(Refresh);

			_view.Unlisten();
		}

		private void OnHideBeltBar(bool hide)
		{
			if (hide)
			{
				Unlisten();
			}
			else
			{
				Listen();
			}

			_view.OnHideBeltBar(hide);
		}

		private void Refresh()
		{
			_view.Refresh();
		}

		private void OnBelt(int index)
		{
			// A tap on an empty cell is handled in four ways. With nothing remembered, that cell
			// is selected without updating _itemSelected. If the remembered cell holds a
			// non-building item, the tap is ignored. If it holds a building item, selection moves
			// to the empty cell while _itemSelected keeps its old index. If the remembered cell is
			// itself empty, selection falls back to the first occupied cell.
			if (index != -1 && _belt.Storage.Cells[index].Thing == null)
			{
				if (_itemSelected != -1)
				{
					var selectedCell = _belt.Storage.Cells[_itemSelected];
					if (selectedCell.Thing != null)
					{
						if (selectedCell.Thing.Kind != ThingClass.Build &&
							selectedCell.Thing.Kind != ThingClass.SingleBuild)
						{
							Debug.Log("[HudBeltManager] OnBelt");
							return;
						}

						Select(index);
						return;
					}
				}
				else
				{
					Select(index);

					return;
				}

				// If no cell is occupied, the loop ends without changing anything.
				var i = 0;
				foreach (var cell in _belt.Storage.Cells)
				{
					if (cell.Thing != null)
					{
						_itemSelected = i;
						Select(i);
						return;
					}

					i++;
				}
			}
			else
			{
				// Taps on occupied cells, and index -1, are remembered and selected directly.
				_itemSelected = index;
				Select(index);
			}
		}

		private void Select(int index)
		{
			// Deselect runs first so only one cell stays selected; index -1 leaves none selected.
			_belt.Deselect();
			_belt.Select(index);

			if (index == -1)
			{
				return;
			}

			var item = _belt.Storage.Cells[index].Thing;
			if (item == null)
			{
				return;
			}

			// Building items start placement, keyed by the item's uid string.
			if (item.Kind == ThingClass.Build || item.Kind == ThingClass.SingleBuild)
			{
				_findConstructionPlace.Fire(item.Uid.Uid);
			}
		}

		public void OnBelt(Item item)
		{
			if (item == null)
			{
				return;
			}

			// An item already in the belt is always queued; a new item is queued only while the
			// belt has room.
			if (_belt.Contains(item.Uid) == false)
			{
				if(_belt.Full() == true)
				{
					return;
				}
			}

			_needSelect = item;
		}

		private int ItemIndexOf(Item item)
		{
			for (int i = 0; i < _belt.Storage.Cells.Length; i++)
			{
				// Matches by reference, not by uid.
				if (_belt.Storage.Cells[i].Thing != item)
					continue;

				return i;
			}

			return -1;
		}
	}
}
