/*
 * Runs the window for a locked drop container that lists the items needed to break it. Attach
 * captures the current container and colors each required item white when the inventory covers it
 * and red otherwise; Listen sets the title and wires the break button. Breaking records a
 * statistic and plays a rewarded video, and only a successful video breaks the container and opens
 * the backpack window with the "DropContainer" argument; other results close the window with an
 * alert.
 */
using System.Linq;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Gui.Controllers;
using Survival.Controllers;
using Acme.Gui.Signals;
using Survival.Windows;
using UnityEngine;
using Acme.Gui.Interfaces;
using Zenject;
using Acme.Localization.Controllers;
using Containers.Controllers;
using Containers.Models;
using Survival.Helpers;
using Survival.Signals;
using Statistics.Signals;
using Survival.Views.UIPanels;
using Survival.Widgets;
using UISupport = Other.UISupport.UISupport;

namespace Survival.Windows.Panels
{
	public partial class DropContainerManagerClosed : IBackpack, IPanel
	{
		private readonly UIDropContainerClosedPanel _view;
		private readonly Survival.Controllers.DropContainerManager _containerManager;
		private readonly LocalizationManager _localization;
		private readonly StatisticsInc _statisticsInc;
		private readonly Transitions _transitions;
		private readonly ScreenStateChange _stateChange;
		private readonly InterstitialController _interstitialController;
		private readonly AddItem _addItem;
		private readonly StackContainer _inventory;
		private readonly DragInventoryManagerExtendable _inventoryManager;
		private readonly PaidAdvertise _advertise;
		private Survival.Controllers.DropContainerManager.Container _current;
		private bool _isEnoughToBreak;
		private bool _isAdvEnable;

		public DropContainerManagerClosed(UIDropContainerClosedPanel view,
			Survival.Controllers.DropContainerManager containerManager,
			LocalizationManager localization,
			StatisticsInc statisticsInc,
			Transitions transitions,
			ScreenStateChange stateChange,
			InterstitialController interstitialController,
			StackContainer inventory,
			DragInventoryManagerExtendable inventoryManager,
			PaidAdvertise advertise,
			AddItem addItem)
		{
			_view = view;
			_containerManager = containerManager;
			_localization = localization;
			_statisticsInc = statisticsInc;
			_transitions = transitions;
			_stateChange = stateChange;
			_interstitialController = interstitialController;
			_addItem = addItem;
			_inventory = inventory;
			_inventoryManager = inventoryManager;
			_advertise = advertise;
		}

		public string Uid => "DropContainerClosed";

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
			_current = _containerManager.Current;
			_view.Set(_current.ItemsToBreak);
			_isEnoughToBreak = true;
			for (int i = 0; i < _current.ItemsToBreak.Cells.Length; i++)
			{
				var cell = _current.ItemsToBreak.Cells[i];
				var name = _localization.Get(cell.Thing.Uid + ".Name");
				var color = Color.red;
				// Only the first inventory cell holding the same thing is compared, not the total:
				// needing 5 with stacks of 3 then 4 shows red.
				if (_inventory.Contains(cell.Thing.Uid))
				{
					Cell found = _inventory.Storage.Cells.First(c => c.Thing == cell.Thing);
					if (found.Quantity >= cell.Quantity)
					{
						color = Color.white;
					}
					else
					{
						_isEnoughToBreak = false;
					}
				}
				else
				{
					_isEnoughToBreak = false;
				}

				_view.Refresh(i, UISupport.GetSprite(cell.Thing.Icon), cell.Quantity, name, color);
			}
		}

		public void Detach()
		{
			_view.Detach();
		}

		public void Listen()
		{
			
			var resName = _localization.Get("Enemy." + _current.Name);
			_view.Listen(resName, UISupport.GetSprite(_current.Icon), OnBreak);
		}

		
		public void Unlisten()
		{
			_view.Unlisten();
		}

		private void AdvSwitch(bool isAdvEnable)
		{
			_isAdvEnable = isAdvEnable;
		}
		

		private void OnBreak()
		{
			_statisticsInc.Fire("player.break." + _current.Uid);
			ShowVideo();
		}

		private void TakeResources()
		{
			foreach (Cell cell in _current.ItemsToBreak.Cells)
			{
				if (cell == null || cell.Thing == null) continue;
				// StackContainer.Remove with a count removes nothing and returns false when the
				// inventory total is below the required quantity.
				_inventory.Remove(cell.Thing.Uid, cell.Quantity);
			}
		}

		private void ShowVideo()
		{
			// The outcome arrives later through OnCompleteVideoCell.
			_advertise.Show(Advertise.VideoCell, OnCompleteVideoCell);
		}

		private void OnCompleteVideoCell(AdvertiseResult advertiseResult)
		{
			switch (advertiseResult)
			{
				// Success breaks the container, closes this window and opens the backpack with the
				// "DropContainer" argument.
				case AdvertiseResult.Success:
					_containerManager.Break(_current);
					_transitions.Back.Fire();
					_transitions.Backpack.Fire("DropContainer");
					break;
				// A failed video shows the NoInternet alert after closing the window; any other
				// result shows NoVideo before closing.
				case AdvertiseResult.Failed:
					_transitions.Back.Fire();
					_transitions.Alert.Fire("NoInternet");
					break;
				default:
					_transitions.Alert.Fire("NoVideo");
					_transitions.Back.Fire();
					break;
			}
		}

		public partial class Transitions
		{
			/// <summary>
			/// Backpack and Alert are open signals obtained from the windows controller that pass a
			/// string argument to their windows.
			/// </summary>
			public readonly OnBack Back;
			public readonly OpenSignal<BackpackManager, string> Backpack;
			public readonly OpenSignal<AlertAttentionPopupManager, string> Alert;

			public Transitions(WindowsController windows, OnBack onBack)
			{
				Back = onBack;
				Backpack = windows.Window<BackpackManager, string>();
				Alert = windows.Window<AlertAttentionPopupManager, string>();
			}
		}
	}
}
