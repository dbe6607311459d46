/*
 * Runs the window that shows the loot of the current drop container and hands it to the player.
 * Attach captures the container from the container manager and fills one row per cell with a
 * localized name, icon and quantity; Listen then reads the same container for the title, so Attach
 * must come first. Taking all either opens the double reward window for storage-type containers
 * or, for other types, adds every item through the AddItem signal, records statistics, shows an
 * interstitial, closes the window and destroys the container.
 */
using Acme.Gui.Controllers;
using Survival.Helpers;
using UnityEngine;
using Survival.Controllers;
using Acme.Gui.Signals;
using Acme.Gui.Interfaces;
using Zenject;
using Acme.Localization.Controllers;
using Containers.Models;
using Survival.Signals;
using Statistics.Signals;
using Survival.Views.UIPanels;
using UISupport = Other.UISupport.UISupport;

namespace Survival.Windows.Panels
{
	public partial class DropContainerManager : IBackpack, IPanel
	{
		private readonly UIDropContainerPanel _view;
		private readonly Survival.Controllers.DropContainerManager _containerManager;
		private readonly LocalizationManager _localization;
		private readonly AddItem _addItem;
		private readonly StatisticsInc _statisticsInc;
		private readonly Transitions _transitions;
		private readonly ScreenStateChange _stateChange;
		private readonly InterstitialController _interstitialController;
		private Survival.Controllers.DropContainerManager.Container _current;

		public DropContainerManager(
			UIDropContainerPanel view,
			Survival.Controllers.DropContainerManager containerManager,
			LocalizationManager localization,
			AddItem addItem, 
			StatisticsInc statisticsInc,
			ScreenStateChange stateChange,
			InterstitialController interstitialController,
			Transitions transitions)
		{
			_view = view;
			_containerManager = containerManager;
			_localization = localization;
			_addItem = addItem;
			_statisticsInc = statisticsInc;
			_transitions = transitions;
			_stateChange = stateChange;
			_interstitialController = interstitialController;
		}

		public string Uid => "DropContainer";

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
			_current = _containerManager.Current;
			_view.Set(_current.ItemsToDrop);
			for (int i = 0; i < _current.ItemsToDrop.Cells.Length; i++)
			{
				Cell cell = _current.ItemsToDrop.Cells[i];
				// Names come from the localization key built as the thing's uid plus ".Name".
				var name = _localization.Get(cell.Thing.Uid + ".Name");
				
				_view.Refresh(
					i,
					UISupport.GetSprite(cell.Thing.Icon),
					cell.Quantity,
					name,
					Color.white);
			}
		}

		public void Detach()
		{
			_view.Detach();
		}


		public void Listen()
		{
			var resName = _localization.Get("Enemy." + _current.Name);
			_view.Listen(resName, UISupport.GetSprite(_current.Icon), OnTakeAll);
		}


		public void Unlisten()
		{
			_view.Unlisten();
		}

		private void OnTakeAll()
		{
			_transitions.Back.Fire();
			// Back is fired before either branch, so this window closes before the double reward
			// window opens or the loot is granted.
			if (_current.Type == Survival.Controllers.DropContainerManager.Container.ContainerType.StorageOpen)
			{
				_transitions.DoubleReward.Fire(_current);
			}
			else
			{
				OnClose();
			}
		}

		private void OnClose()
		{
			foreach (Cell cell in _current.ItemsToDrop.Cells)
			{
				// Cells with no thing are skipped rather than granted.
				if (cell == null || cell.Thing == null) continue;
				_addItem.Fire(cell.Thing.Uid.Uid, cell.Quantity);
			}

			CloseWindow();
		}

		private void CloseWindow()
		{
			_statisticsInc.Fire("interface.backpack.exit");
			_statisticsInc.Fire("player.loot." + _current.Uid);
			_interstitialController.Show();
			_transitions.Back.Fire();
			_stateChange.Fire(Survival.Windows.ScreenState.None);
			// The container is destroyed last, after both statistics have read its uid.
			_containerManager.Destroy(_current);
		}
		public partial class Transitions
		{
			public readonly OnBack Back;
			/// <summary>
			/// Typed open signal that passes the container to the double reward window.
			/// </summary>
			public readonly OpenSignal<DoubleRewardManager, Survival.Controllers.DropContainerManager.Container> DoubleReward;

			public Transitions(WindowsController window, OnBack onBack)
			{
				Back = onBack;
				DoubleReward = window.Window<DoubleRewardManager, Survival.Controllers.DropContainerManager.Container>();
			}
		}
	}
}
