/*
 * Drives the fabric station panel in the same shape as the collector. Attach captures the current
 * station, and Listen binds its output storage to the view and the shared selection. Collect moves
 * output into the player's stack container, and a rewarded ad boosts the output. Unlike the
 * collector, drops are checked against the first output cell and there are no lockable cells.
 * Refresh runs from selection changes and from Step, not from container changes.
 */
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Survival.Controllers;
using Survival.Models;
using Survival.Widgets;
using Spreadsheets.Stepables;
using System;
using Survival.Views.UIPanels;
using UnityEngine;
using Things.Models;
using Survival.Signals;
using System.Collections.Generic;
using Things.Enums;

namespace Survival.Windows.Panels
{
	public partial class FabricManager : IBackpack, IStepable, IPanel
    {
		private readonly UIFabricPanel	_view;
		private readonly SelectionManager _selection;
		private readonly PaidAdvertise	_advertise;
		private readonly StationManager	_stations;
		private readonly LocalizationManager _localization;
		private readonly AnalyticsManager _analytics;
		private readonly StackContainer	_container;
		private readonly UIDragItem		_dragItem;
		private readonly TestAdvSwitch	_advSwitch;

		private StationInstance			_instance;
		/// <summary>
		/// Last output state pushed to the view, so SetActiveCollect is called only when the state
		/// changes.
		/// </summary>
		private StationInstance.StoragesStateEnum _outputStorageState;
		private bool					_isAdvEnable;
		/// <summary>
		/// Real-time stamp of the last station refresh. Starting at zero, it makes the first Step
		/// after more than one second refresh at once.
		/// </summary>
		private float					_lastTime;
		private long					_seconds;

		public string					Uid					=> "Fabric";
		private static bool				HasInternet			=> Application.internetReachability != NetworkReachability.NotReachable;

        public FabricManager(UIFabricPanel view, SelectionManager selection, PaidAdvertise advertise, StationManager stations, LocalizationManager localization, AnalyticsManager analytics, StackContainer container, UIDragItem dragItem, TestAdvSwitch advSwitch)
		{
			_view		= view;
			_selection	= selection;
			_advertise	= advertise;
			_stations	= stations;
			_localization = localization;
			_analytics = analytics;
			_container = container;
			_dragItem = dragItem;
			_advSwitch = advSwitch;
		}

		public void						Attach(Transform parent)
		{
			_view.Attach(parent);
			_instance = _stations.Current;
		}
		public void						Detach()
		{
			_view.Detach();
		}

		public void						Listen()
		{
			_selection.PutFilter(PutFilter);
			_selection.Filter(FilterClick);

			_selection.Listen(Refresh);
			_selection.Register(_instance.StorageOutput);

			var localizationName = _localization.Get("Station." + Uid, _instance.Name);
			_view.Listen(localizationName, OnCollect, OnVideo, _dragItem);
			_view.ContainerListen(OnClick, OnClick, _instance.StorageOutput);

			_view.OpenCraftWindow(_instance.Manufacture.Recipe);

			_selection.Refresh();
			_advSwitch.Listen(AdvSwitch);
		}
		public void						Unlisten()
		{
			_selection.Unlisten(Refresh);
			_selection.Unregister(_instance.StorageOutput);

			_selection.PutUnfilter(PutFilter);
			_selection.Unfilter(FilterClick);

			_view.ContainerUnlisten(_instance.StorageOutput);
			_view.Unlisten();
			_advSwitch.Unlisten(AdvSwitch);
		}

		private void					AdvSwitch(bool isAdvEnable)
		{
			_isAdvEnable = isAdvEnable;
		}

		private bool					PutFilter(Cell cell, int index, CellContainer storage)
		{
			// Drops into the output storage are accepted only onto the same item as the first
			// output cell, and only while the sum fits one stack of the dropped item. If the first
			// cell is empty, all drops there are refused.
			if (_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell.Thing != null)
			{
				var storageCell = storage.Storage.Cells[0];
				if (storageCell.Thing == null)
				{
					return false;
				}

				if (storageCell.Thing.Uid.Uid != cell.Thing.Uid.Uid)
				{
					return false;
				}

				// Example with a stack size of 64: 50 in the first cell plus 20 dropped gives 70,
				// so the drop is refused.
				if (storageCell.Quantity + cell.Quantity > cell.Thing.StackSize)
				{
					return false;
				}
			}

			return true;
		}
		private bool					FilterClick(Cell cell, int index, CellContainer storage)
		{
			// Blocks click selection of occupied output cells. Other storages and empty cells fall
			// through to true.
			if (_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell != null && cell.Thing != null)
			{
				return false;
			}

			return true;
		}

		private void					OnClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);

		}
		private void					OnCollect()
		{
			// Each cell is moved as a whole or not at all. The loop ends at the first cell with no
			// item.
			foreach (Cell cell in _instance.StorageOutput.Cells)
			{
				if (cell.Thing == null)
				{
					return;
				}

				if (!_container.IsEnoughSpace(cell.Thing.Uid, cell.Quantity))
				{
					continue;
				}

				_container.Put(cell.Thing.Uid, cell.Quantity);
				cell.Reset();
			}

			_selection.Refresh();
			_instance.StorageOutput.Fire();
		}

		private void					Refresh()
		{
			_view.Refresh(_instance.StorageOutput);

			// The collect button is toggled only on a state change, and is active only for
			// FilledOut.
			var state = _instance.IsEmptyStorages(_instance.StorageOutput);
			if (_outputStorageState != state)
			{
				_view.SetActiveCollect(state == StationInstance.StoragesStateEnum.FilledOut);
				_outputStorageState = state;
			}
		}
		private void					OnVideo()
		{
			_advertise.Show(Advertise.vast, completeResult => OnComplete(completeResult));
		}

		private void					OnComplete(AdvertiseResult advertiseResult)
		{
			if (advertiseResult == AdvertiseResult.IsSuccess)
			{
				foreach (Cell cell in _instance.StorageOutput.Cells)
				{
					if (cell.Thing == null)
					{
						continue;
					}

					// Adds as much again, capped at one stack. With a stack of 64, 10 becomes 20,
					// while 40 gets only 24 added to reach 64.
					var quantity = cell.Quantity * 2;
					if (quantity > cell.Thing.StackSize)
					{
						quantity = cell.Thing.StackSize - cell.Quantity;
					}
					else
					{
						quantity = cell.Quantity;
					}

					if (quantity > 0)
					{
						cell.Add(quantity);
					}
				}

				_analytics.Event("station.boost", new Dictionary<string, object>
				{
					{ "name", _instance.Name }
				});

				// A second event records the ad impression under this station's name.
				_analytics.Event($"ad.impression.vast.craft", new Dictionary<string, object>
				{
					{ "item", _instance.Name }
				});
			}
		}

		/// <summary>
		/// Paused whenever the view is inactive in the hierarchy, the same test Step returns early
		/// on.
		/// </summary>
		public bool						IsPaused			=> !_view.gameObject.activeInHierarchy;

		public void						Step()
		{
			if (_view.gameObject.activeInHierarchy == false)
			{
				return;
			}

			if (Time.realtimeSinceStartup - _lastTime > 1.0f)
			{
				// Speed-up is offered only when the first output cell holds items and a vast ad is
				// loaded. The second argument flags that there is no internet.
				_view.ShowButtonSpeedUp(!_instance.StorageOutput.Cells[0].IsEmpty() && _advertise.IsLoaded(Advertise.vast), HasInternet == false);

				var seconds = (int) (Time.realtimeSinceStartup - _lastTime);
				if (seconds > 0)
				{
					// Whole seconds on the UTC file-time scale: ticks of 100 nanoseconds since
					// 1601, divided by TicksPerSecond.
					_seconds		= DateTime.UtcNow.ToFileTimeUtc() / TimeSpan.TicksPerSecond;
					_stations.Current.Refresh(_seconds);
					_lastTime = Time.realtimeSinceStartup;
				}

				Refresh();
			}
		}
	}
}
