/*
 * Creates station instances from scene components, gives them map markers and opens the backpack
 * window in station mode when a marker is used. InitializeStation builds containers and entries
 * through the factory and records the instance; only in the "Game" scene does it add a marker that
 * calls OnOpen and a dispose hook that removes the marker, renumbers the rest and destroys the
 * instance's containers. OnOpen is blocked while paused, during a use activity or while swimming,
 * and records the time that OnClose turns into an analytics event. Initialize must run before
 * OnOpen, which reads the player data it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Containers.Controllers;
using InteractableInterface.Signals;
using Markers.Signals;
using Observer;
using Observer.Interfaces;
using Other;
using Save.Models;
using Survival.Components;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
	public partial class StationManager : IInitializable
	{
		public partial class Transitions
		{
			/// <summary>
			/// Opens the backpack window, passing the station kind as its argument.
			/// </summary>
			public readonly Acme.Gui.Signals.OpenSignal<BackpackManager, string> Backpack;

			[Inject]
			public Transitions(WindowsController windows)
			{
				Backpack = windows.Window<BackpackManager, string>();
			}
		}

		private readonly Stations _stations;
		private readonly Items _itemsDb;
		private readonly ContainersFactory _factory;
		private readonly Transitions _transitions;
		private readonly PaidAdvertise _advertise;
		private readonly AnalyticsManager _analitics;
		private readonly ScreenStateChange _screenState;
		private readonly BackpackClose _backpackClose;
		private readonly ListenMarker _listenMarker;
		private readonly UnlistenMarker _unlistenMarker;
		private readonly CollectItems _collectItems;
		private readonly Statistics.Signals.StatisticsAdd _statisticsAdd;
		private readonly UpdateInterfaceTree _updateInterfaceTree;
		private readonly List<StationInstance> _instances = new List<StationInstance>();
		private readonly ObserverManager _observerManager;
		private readonly EventMessage _eventMessage;
		private readonly PlayerManager _playerManager;
		private readonly Installers.Pause _pause;
		
		/// <summary>
		/// Set on each successful open; OnClose measures the viewing time from it.
		/// </summary>
		private DateTime _openTime;
		
		private bool _isSwim;

		private PlayerJson _player;
		
		/// <summary>
		/// Markers grouped by station name; list order decides each marker's number.
		/// </summary>
		private DictionaryList<string, Markers.Models.Marker> _stationMarkers = new DictionaryList<string, Markers.Models.Marker>();
		
		public StationInstance Current { get; private set; }

		/// <summary>
		/// While this observer's value is true, stations cannot be opened.
		/// </summary>
		private Observer.Interfaces.IObserver<bool> _isUseActivity;
		private bool _isPause;

		public StationManager(Stations stations,
			ContainersFactory factory,
			OpenStation open,
			Transitions transitions, PaidAdvertise advertise, 
			AnalyticsManager analitics, ScreenStateChange screenState, 
			BackpackClose backpackClose, 
			ListenMarker listenMarker, 
			UnlistenMarker unlistenMarker, Items itemsDb,
			Swimming onSwimming,
			CollectItems collectItems,
			Statistics.Signals.StatisticsAdd statisticsAdd,
			UpdateInterfaceTree updateInterfaceTree,
			ObserverManager observerManager,
			EventMessage eventMessage,
			PlayerManager playerManager,
			Installers.Pause pause)
		{
			_stations = stations;
			_factory = factory;
			_transitions = transitions;
			_advertise = advertise;
			_analitics = analitics;
			_screenState = screenState;
			_backpackClose = backpackClose;
			_listenMarker = listenMarker;
			_unlistenMarker = unlistenMarker;
			_itemsDb = itemsDb;
			_collectItems = collectItems;
			_statisticsAdd = statisticsAdd;
			_updateInterfaceTree = updateInterfaceTree;
			_observerManager = observerManager;
			_eventMessage = eventMessage;
			_playerManager = playerManager;
			_pause = pause;

			open.Listen(OnOpen);
			_backpackClose.Listen(OnClose);

			_isUseActivity = _observerManager.GetObserver<bool>("UseActivity");
			onSwimming.Listen(p => _isSwim = p);
			
			_pause.Listen(OnPause);
		}

		/// <summary>
		/// Reports the rounded seconds since the last open under an event named after Current, so
		/// it relies on an earlier OnOpen having set Current.
		/// </summary>
		private void OnClose()
		{
			var time = TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);
			
			_analitics.Event("window.look." + Current.Name, new Dictionary<string, object>() {{"Time", time}});
		}

		/// <summary>
		/// Storage uids join the station definition's uids with the component uid, so each placed
		/// copy gets its own storage: container "Input" on component "42" becomes "Input42".
		/// </summary>
		public void InitializeStation(UIStationComponent component)
		{
			var station = _stations.Find(component.Station);
			var containers = station.Containers.Select(c => _factory.Container(c.Uid + component.Uid, c.Size)).ToArray();
			var entries = station.Entries.Select(e => _factory.Entry(e.Key + component.Uid, e)).ToArray();
			
			var instance = new StationInstance(component.Uid, station, containers, entries, _analitics, _collectItems, _statisticsAdd);
			_instances.Add(instance);

			// Outside the "Game" scene the instance stays registered but gets no marker and no
			// dispose hook.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game") return;
			
			// Marker id is name plus uid, placed one unit above the component; using it calls
			// OnOpen.
			var marker = new Markers.Models.Marker(instance.Name + instance.Uid, component.Icon,
				component.transform.position + Vector3.up, 2.5f, true, false, false, () => OnOpen(component));
			// Computed before the marker is added, so it numbers one past the markers already
			// present.
			marker.SupportUid = GetSupportName(instance.Name);
			_listenMarker.Fire(marker);
			_stationMarkers.Add(instance.Name, marker);
			
			component.Disposed += () =>
			{
				_stationMarkers.Remove(instance.Name, marker);
				UpdateMarkerName();
				_unlistenMarker.Fire(marker);
				if (instance != null) OnDestroyStation(instance);
			};
		}

		/// <summary>
		/// Example: with two "Campfire" markers listed this returns "Campfire3"; with none,
		/// "Campfire1".
		/// </summary>
		private string GetSupportName(string name)
		{
			if (_stationMarkers.ContainsKey(name))
			{
				return name + (_stationMarkers[name].Count + 1);
			}
			return name + "1";
		}
		
		/// <summary>
		/// Renumbers each name's markers from 1 in list order, so gaps close: removing Campfire2 of
		/// three makes the old Campfire3 become Campfire2. Then signals the interface tree to
		/// update.
		/// </summary>
		private void UpdateMarkerName()
		{
			foreach (var markerCounter in _stationMarkers)
			{
				int i = 1;
				foreach (var marker in markerCounter.Value)
				{
					marker.SupportUid = markerCounter.Key + i;
					i++;
				}
			}
			_updateInterfaceTree.Fire();
		}

		/// <summary>
		/// The tutorial message fires before the activity and swim check, so it is sent even when
		/// the open is then blocked; pause blocks everything.
		/// </summary>
		private void OnOpen(UIStationComponent component)
		{
			if (component == null) return;
			if (_isPause) return;

			if (!_player.IsDoneTutorial && component.Station == "Campfire" && _eventMessage != null)
			{
				_eventMessage.Fire("CookFish", EventMessageType.Finish);
			}
			
			if (_isUseActivity.Value || _isSwim)
				return;

			_openTime = DateTime.Now;
			
			var instance = _instances.Find(x => x.Uid == component.Uid);
			
			if (instance == null)
			{
				return;
			}
			
			// The screen state changes before Current is set and the window opens.
			_screenState.Fire(ScreenState.Station);

			Current = instance;
			
			_transitions.Backpack.Fire(instance.Kind);

			_analitics.Event("player.station.open", new Dictionary<string, object>() {{"name", instance.Name}});
		}

		/// <summary>
		/// Removes every instance with this uid and the factory containers for its input and output
		/// storage.
		/// </summary>
		private void OnDestroyStation(StationInstance station)
		{
			_instances.RemoveAll(f => f.Uid == station.Uid);
			if (station.StorageInput != null)
			{
				_factory.RemoveContainer(station.StorageInput.Uid);
			}

			if (station.StorageOutput != null)
			{
				_factory.RemoveContainer(station.StorageOutput.Uid);
			}
		}

		/// <summary>
		/// Returns null when no instance has the uid.
		/// </summary>
		public StationInstance FindInstance(string uid)
		{
			return _instances.Find(instance => instance.Uid == uid);
		}

		private void OnPause(bool isPause)
		{
			_isPause = isPause;
		}

		/// <summary>
		/// Loads the player data that OnOpen reads for the tutorial check.
		/// </summary>
		public void Initialize()
		{
			_player = _playerManager.GetPlayerJson();
		}
	}
}
