/*
 * Drives the collector station panel. It binds the current station's output storage to the view
 * and the shared selection, moves finished items into the player's stack container, and uses
 * rewarded ads to unlock extra cells or to boost output. Attach must run before Listen, because
 * Attach captures the station instance that Listen, Unlisten and every callback read. Step
 * refreshes the station about once per second of real time and updates the ad buttons. Refresh
 * redraws the output cells and toggles the collect button only when the output state changes.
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
using Survival.Signals;
using Survival.Views.Panels;
using Survival.Widgets;
using Spreadsheets.Stepables;
using System;
using System.Linq;
using UnityEngine;
using Things.Models;
using Things.Enums;
using Zenject;
using Save.Models;
using System.Collections.Generic;

namespace Survival.Windows.Panels
{
	public partial class CollectorManager : IBackpack, IStepable, IPanel
	{
		private readonly UICollectorPanel _view;
		private readonly SelectionManager _selection;
		private readonly PaidAdvertise	_advertise;
		private readonly StationManager	_stations;
		private readonly LocalizationManager _localization;
		private readonly AnalyticsManager _analytics;
		private readonly StackContainer	_container;
		private readonly UIDragItem		_dragItem;
		private readonly TestAdvSwitch	_advSwitch;

		/// <summary>
		/// Captured in Attach from the station manager's current station, and used by every handler
		/// after that.
		/// </summary>
		private StationInstance			_instance;
		/// <summary>
		/// Last output state pushed to the view, so Refresh calls SetActiveCollect only when the
		/// state changes.
		/// </summary>
		private StationInstance.StoragesStateEnum _outputStorageState;
		private bool					_isAdvEnable;
		/// <summary>
		/// Index of the cell whose unlock ad is playing. The ad completes later, so OnComplete
		/// reads it then.
		/// </summary>
		private int						_clicked;
		/// <summary>
		/// Real-time stamp of the last station refresh. Because it starts at zero, the first Step
		/// after more than one second of runtime refreshes at once.
		/// </summary>
		private float					_lastTime;
		private long					_seconds;

		public string					Uid					=> "Collector";
		private static bool				HasInternet			=> Application.internetReachability != NetworkReachability.NotReachable;


		public CollectorManager(UICollectorPanel view, SelectionManager selection, PaidAdvertise advertise, StationManager stations, LocalizationManager localization, AnalyticsManager analytics, 
			StackContainer container, UIDragItem dragItem, TestAdvSwitch advSwitch)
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
		public void Detach() 
		{ 
			_view.Detach(); 
		}

		public void Listen()
		{
			_selection.PutFilter(PutFilter);
			_selection.Filter(FilterClick);

			_selection.Listen(Refresh);
			_selection.Register(_instance.StorageOutput);

			var localizationName = _localization.Get(string.Format("Station.{0}", Uid), _instance.Name);
			_view.Listen(localizationName, OnCollect, OnVideo, OnOpenCell, _dragItem);
			_view.ContainerListen(OnClick, OnClick, _instance.StorageOutput);

			_view.OpenCraftWindow(_instance.Manufacture.Recipe);

			_selection.Refresh();
			_container.Listen(Refresh);
			_advSwitch.Listen(AdvSwitch);

            // Restores the opened look of the two lockable cells. A data entry Cell0 or Cell1 with
            // value 1 marks that cell as unlocked by an earlier ad.
            for (int i = 0; i < 2; i++)
            {
                LongEntry longEntry = _instance.Data.FirstOrDefault(f => f.Key == "Cell" + i);
                if (longEntry != null && longEntry.Value == 1L)
                {
                    _view.Deactivate(i, true);
                }
            }
        }
		public void Unlisten()
		{
			_selection.Unlisten(Refresh);
			_container.Unlisten(Refresh);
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
			// Drops into the output storage must match the item of the selected output cell and
			// fit in one stack. Drops into any other storage pass.
			if (_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell != null && cell.Thing != null)
			{
				var storageCell = storage.Storage.Selected;
				if (storageCell == null || storageCell.Thing == null || storageCell.Thing.Uid.Uid != cell.Thing.Uid.Uid)
				{
					return false;
				}

				if (cell.Thing == null)
				{
					return true;
				}

				// Example with a stack size of 64: dropping 40 onto a selected cell holding 30
				// gives 70, so the drop is refused.
				if (cell.Quantity + storageCell.Quantity > storageCell.Thing.StackSize)
				{
					return false;
				}
			}

			return true;
		}
		private bool					FilterClick(Cell cell, int index, CellContainer storage)
		{
			// Blocks click selection of occupied cells in the output storage. Other storages and
			// empty cells fall through to true.
			if (_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell != null && cell.Thing != null)
			{
				return false;
			}

			return true;
		}

		private void					OnOpenCell(int index)
		{
			_clicked = index;
			// The index is stored before the ad starts because the completion callback needs it to
			// know which cell to open.
			_advertise.Show(Advertise.vast, OnCompleteVideo);
		}

		private void					OnCompleteVideo(AdvertiseResult result)
		{
			OnComplete(result, Advertise.vast);
		}

		private void					OnComplete(AdvertiseResult advertiseResult, Advertise advertise)
		{
			if (advertiseResult != AdvertiseResult.IsSuccess)
			{
				return;
			}
			
			// The only caller here passes vast, so the event is ad.impression.vast.
			_analytics.Event($"ad.impression.{(advertise == Advertise.interstitial ? "interstitial" : "vast")}", new Dictionary<string, object>()
			{
				{ "placement", "cell" }
			});

			var id = "Cell" + _clicked;

			// First throws if no entry with this key exists. Writing 1 persists the unlock, and
			// Listen reads it back when the panel reopens.
			_instance.Data.First(x => x.Key == id).Value = 1;

			_view.Deactivate(_clicked, false);
			_view.Refresh(_instance.StorageOutput);
			_analytics.Event("station.container.open", new Dictionary<string, object>
			{
				{"containerindex", _clicked.ToString()}
			});
		}


		private void					OnClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);

		}
		private void					OnCollect()
		{
			// Moves each output cell into the player's container as a whole. A cell whose full
			// quantity does not fit is left untouched rather than split.
			for (int i = 0; i < _instance.StorageOutput.Cells.Length; i++)
			{
				// The first two cells are always collected. Later cells are collected only when
				// the data entry at the same position is nonzero.
				if (i > 1)
				{
					var data = _instance.Data[i];
					if (data.Value == 0)
					{
						continue;
					}
				}

				var cell = _instance.StorageOutput.Cells[i];

				if (cell.Thing == null)
				{
					continue;
				}

				if (!_container.IsEnoughSpace(cell.Thing.Uid, cell.Quantity))
				{
					continue;
				}

				_container.Put(cell.Thing.Uid, cell.Quantity);
				cell.Reset();
			}

			// Runs after the loop, so listeners see the final state of all cells.
			_selection.Refresh();
			_instance.StorageOutput.Fire();
		}
		private void					OnClick(int index)
		{
			_selection.OnClick(index, _instance.StorageInput);
		}

		private void					Refresh()
		{
			_view.Refresh(_instance.StorageOutput);

			var state = _instance.IsEmptyStorages(_instance.StorageOutput);
			if (_outputStorageState != state)
			{
				// The collect button is active only in the FilledOut state.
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
					// while 40 would double to 80, so only 24 is added to reach 64.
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

			// Limits the work below to runs more than one second of real time apart.
			if (Time.realtimeSinceStartup - _lastTime > 1.0f)
			{
				// Speed-up is offered only when a vast ad is loaded and a counted cell holds
				// items. The second argument flags that there is no internet.
				_view.ShowButtonSpeedUp(IsEmptyBesidesBlocked() == false && _advertise.IsLoaded(Advertise.vast), HasInternet == false);
				_view.ShowButtonsOpenCells(_advertise.IsLoaded(Advertise.vast), HasInternet == false);
				var seconds = (int) (Time.realtimeSinceStartup - _lastTime);
				if (seconds > 0)
				{
					// Station time is in whole seconds. UTC file time counts 100-nanosecond ticks
					// since 1601, and dividing by TicksPerSecond turns that into seconds on the
					// same scale.
					_seconds		= DateTime.UtcNow.ToFileTimeUtc() / TimeSpan.TicksPerSecond;
					_stations.Current.Refresh(_seconds);
					_lastTime = Time.realtimeSinceStartup;
				}

				Refresh();
			}
		}
		private bool					IsEmpty()
		{
			for (int i = 0; i < _instance.StorageOutput.Cells.Length; i++)
			{
				if (!_instance.StorageOutput.Cells[i].IsEmpty())
				{
					return false;
				}
			}

			return true;
		}

		private bool					IsEmptyBesidesBlocked()
		{
			// Cells 0 and 1 always count. A later cell i counts only when Available[i - 2] is
			// true, so items in cells the view does not mark available are ignored.
			bool[] cellsFromView = _view.Available;

			for (int i = 0; i < _instance.StorageOutput.Cells.Length; i++)
			{
				if (i < 2)
				{
					if (!_instance.StorageOutput.Cells[i].IsEmpty())
					{
						return false;
					}
				}
				else
				{
					if (!_instance.StorageOutput.Cells[i].IsEmpty() && cellsFromView[i - 2])
					{
						return false;
					}
				}
			}
			return true;
		}
    }
}
