/*
 * Drives one island on the world map. CreateIsland spawns the island prefab and a map marker, and
 * clicking the marker opens either a no-boat window or a swim confirmation window.
 * StartMovingToIsland then runs the boat trip behind two shading fades, saves the island id and
 * loads the island's scene. The IslandModel passed to CreateIsland is shared state for every later
 * step, so it must be set before the other methods run. During the trip the game stays paused,
 * screen-state changes pause and resume the boat, and the waiting-timer signal makes a locked
 * island available.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Utils;
using Construct.Model;
using DefaultNamespace.Survival.Islands.View.Windows.Managers;
using LoadLevelManager;
using Markers;
using Markers.Models;
using Markers.Signals;
using Observer;
using Observer.Models;
using Quests.Signals;
using Setting.Models;
using Statistics.Signals;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace DefaultNamespace.Survival.Islands
{
    public partial class IslandManager : IInitializable
    {
        /// <summary>
        /// Data-service key under which SaveCurrentIsland stores the id of the island being
        /// travelled to.
        /// </summary>
        public static string CURRENT_SAVE_KEY = "current.island.now";
        private Marker _marker;
        private OpenSignal<SwimToIslandWindowManager> _swimIsland;
        private IslandModel _model;
        [Inject] private DiContainer _di;
        [Inject] private ListenMarker _listenMarker;
        [Inject] private UnlistenMarker _unlistenMarker;
        [Inject] private MovementController _movement;
        [Inject] private Builder _builder;
        [Inject] private LevelManager _levelManager;
        [Inject] private WindowsController _windows;
        [Inject] private SwimToIslandWindowManager _swimToIslandWindow;
        [Inject] private AnalyticsManager _analytics;
        [Inject] private Installers.Pause _pause;
        [Inject] private PlayerManager _playerManager;
        [Inject] private TutorialDone _tutorialDone;
        [Inject] private ScreenStateChange _screenState;
        [Inject] private ObserverManager _observerManager;
        [Inject] private GameSettings _gameSettings;
        [Inject] private IDataService _dataService;
        [Inject] private UIHudMarkerView _hudMarkerView;
        [Inject] private Installers.EndGameTimer _endGameTimer;
        [Inject] private QuestSignals _questSignals;
        [Inject] private StatisticsInc _statisticsInc;
        [Inject] private IslandPrefabs _islandPrefabs;
        [Inject] private NoBoatWindowManager _noBoat;
        [Inject] private DefaultNamespace.Survival.Islands.View.Boat _boat;
        [Inject] private DefaultNamespace.Survival.Islands.View.Shading _shading;
        [Inject] private DefaultNamespace.Survival.Islands.View.Windows.View.SwimIslandWindow _swimWindow;
        [Inject] private Containers.Controllers.StackContainer _stackContainer;

        private GameObject _island;
        private OpenSignal<NoBoatWindowManager> _noBoatWindow;

        private float _isStart;
        /// <summary>
        /// Shared "UseActivity" flag fetched in Initialize; while it is true, marker clicks are
        /// ignored.
        /// </summary>
        private Observer.Models.Observable<bool> _observableIsUseActivity;
        private bool _isUseActivity => _observableIsUseActivity.Value;
        
        /// <summary>
        /// Every later method reads _model and _island, so this must run before them. The model id
        /// is rebuilt from the new object's instance id each time this runs, so a respawned saved
        /// model gets a fresh id.
        /// </summary>
        public void CreateIsland(IslandModel model)
        {
            _isStart = 0f;
            _model = model;
            var prefab = _islandPrefabs.GetPrefab(model.IslandType);
            _island = _di.InstantiatePrefab(prefab);
            _island.gameObject.SetActive(true);
            _island.transform.position = model.Position;
            _model.id = "Island" + _island.GetInstanceID();

           
            // Until the tutorial is finished no marker is shown; OnTutorialDone creates it when
            // that signal fires.
            if (_playerManager.GetPlayerJson() != null && _playerManager.GetPlayerJson().IsDoneTutorial)
            {
                CreateMarker();
            }
            else
            {
                _tutorialDone.Listen(OnTutorialDone);
            }

            // Stays subscribed for the manager's whole life; OnEndWaitingTimer filters by the
            // model's TimerId.
            _endGameTimer.Listen(OnEndWaitingTimer);
        }

       
        private void OnQuestDone(string name)
        {
            // Passes every time for Tutorial33 and Tutorial35_NewIsland, and for
            // Tutorial36_IslandZombie only while no marker exists yet; every other quest name
            // returns.
            if (name != "Tutorial33" && name != "Tutorial35_NewIsland")
            {
                if (_marker != null || name != "Tutorial36_IslandZombie")
                {
                    return;
                }
            }

            // The marker sits 33 units above the island and uses a fixed tutorial uid instead of
            // the model id.
            _marker = new Marker("Tutorialisland", null, _island.transform.position + Vector3.up * 33f, Color.white,
                Color.white, OnIslandClick);
            _marker.SupportUid = "Tutorialisland";
            _marker.NewRomb = "island_marker";
            _listenMarker.Fire(_marker);
            _questSignals.Awake.Unlisten(OnQuestDone);
        }

        private void OnTutorialDone()
        {
            // Unsubscribes first so the marker is created only once.
            _tutorialDone.Unlisten(OnTutorialDone);
            CreateMarker();
        }

        private void CreateMarker()
        {
            _marker = new Marker(_model.id, null, _island.transform.position + Vector3.up * 33f, Color.white,
                Color.white, OnIslandClick);
            // Locked islands get the alternate marker art; OnEndWaitingTimer swaps it back when
            // their timer ends.
            _marker.NewRomb = _model.Available ? "island_marker" : "island_marker2";

            _listenMarker.Fire(_marker);
        }


        private void OnIslandClick()
        {
            UnityEngine.Debug.Log("click");
            if (_isUseActivity)
            {
                return;
            }
            // Clicks only count while the player is within 350 units of the world origin.
            if (_movement.GetPosition().magnitude > 350f)
            {
                return;
            }
            
            // Without a built "Boat" the no-boat window is shown instead, carrying the island's
            // scene name.
            if (!_builder.IsItemAlreadyBuilded("Boat"))
            {
                UnityEngine.Debug.Log("Нету лодки");
                _noBoat.SetDescription(_model.SceneForStart);
                _noBoatWindow = _windows.Window<NoBoatWindowManager>();
                _noBoatWindow.Fire();
                return;
            }
            
            _swimToIslandWindow.SetIslandManager(this);
            
            // Trip time is distance over boat speed, truncated to an int; for example, distance
            // 1200 at speed 25 gives 48.
            var time = (int)(_model.Distance / _boat.Speed);
            _swimToIslandWindow.SetParameters(_model.Distance, time, _model.Enemies.Count);
            _swimToIslandWindow.SetDescription(_model.SceneForStart);
            _swimIsland = _windows.Window<SwimToIslandWindowManager>();
            _swimIsland.Fire();
        }

        /// <summary>
        /// Lowers graphics and starts a shading fade; the move itself waits in MoveToIsland until
        /// the fade calls back, and EndMoveToIsland restores graphics.
        /// </summary>
        public void StartMovingToIsland()
        {
            _stackContainer.Deselect();
            _analytics.Event("travel.click", new Dictionary<string, object>{{"location", _model.SceneForStart}});
            _gameSettings.SetGraphics(false);
            _shading.gameObject.SetActive(true);
            _shading.transform.SetAsLastSibling();
            _shading.ShowShading(MoveToIsland);
        }

        private void MoveToIsland()
        {
            _movement.StopMoving(true);
            _boat.gameObject.SetActive(true);
            // The boat starts 85 units back on both X and Z from the island, then is pinned to y =
            // 0.
            _boat.transform.position = _model.Position - new UnityEngine.Vector3(85, 0, 85);
            _boat.transform.position =
                new UnityEngine.Vector3(_boat.transform.position.x, 0f, _boat.transform.position.z);
            
            _boat.transform.LookAt(_model.Position);
            // LookAt points the boat's forward axis at the island, and the -90 degree yaw is then
            // added on top of that heading.
            _boat.transform.Rotate(new UnityEngine.Vector3(0, -90, 0));
            
            _movement.SetPosition(_boat.transform.position);
            _movement.LookAt(_model.Position);
            
            // The boat stops 23 units short on X and Z at y = 0; an island at (400, 2, 0) gives
            // (377, 0, -23).
            var destination = new UnityEngine.Vector3(_model.Position.x, 0, _model.Position.z) -new UnityEngine.Vector3(23f, 0f, 23f);
            _boat.Swim(destination, _model.Distance);
            
            // The game stays paused for the whole trip; OnPause pauses again whenever something
            // unpauses it.
            _pause.Fire(true);
            _pause.Listen(OnPause);
            var time = (int)(_model.Distance / _boat.Speed);
            _swimWindow.SetTxtParameters(_model.Distance, time);
            // EndMove runs when the swim window signals that the trip is over.
            _swimWindow.Listen(EndMove);
            _screenState.Listen(OnScreenStateChange);
        }

        private void EndMove()
        {
            UnityEngine.Debug.Log("EndMove");
            
            _statisticsInc.Fire("island.arrived");
            // Screen-state handling stops here, so pause and resume no longer touch the boat or
            // the window.
            _screenState.Unlisten(OnScreenStateChange);
           
            _boat.Stop();
            
            // Removes the island's map marker before the scene changes.
            _unlistenMarker.Fire(_marker);
            _swimWindow.gameObject.SetActive(false);
            _shading.gameObject.SetActive(true);
            _shading.transform.SetAsLastSibling();
            _shading.ShowShading(EndMoveToIsland);
        }

        private void EndMoveToIsland()
        {
            UnityEngine.Debug.Log("EndMove2");
            _gameSettings.SetGraphics(true);
            // OnPause must be unsubscribed before firing false, or it would immediately pause the
            // game again.
            _pause.Unlisten(OnPause);
            _pause.Fire(false);
            _movement.StopMoving(false);
            _boat.gameObject.SetActive(false);
            // Persists the island id before the scene load begins.
            SaveCurrentIsland();
            StartScene();
        }

        public void StartScene()
        {
            _levelManager.LoadScene(_model.SceneForStart);
        }

        private void SaveCurrentIsland()
        {
            _dataService.SetString(CURRENT_SAVE_KEY, _model.id);
            _dataService.Save();
        }

        /// <summary>
        /// The window's active state tracks whether the trip is paused, so each branch runs only on
        /// a real change: Pause while visible hides it, and Game while hidden shows and resumes it.
        /// </summary>
        private void OnScreenStateChange(ScreenState state)
        {
            if (_swimWindow.gameObject.activeSelf && state == ScreenState.Pause)
            {
                _swimWindow.Pause();
                _boat.Pause();
                _swimWindow.gameObject.SetActive(false);
                return;
            }

            if (!_swimWindow.gameObject.activeSelf && state == ScreenState.Game)
            {
                _swimWindow.gameObject.SetActive(true);
                _boat.Resume();
                _swimWindow.Resume();
            }
        }

        private void OnEndWaitingTimer(int id)
        {
            // Every manager receives every timer end, so each one ignores ids that are not its
            // own.
            if (id != GetModel().TimerId)
            {
                return;
            }
            UnityEngine.Debug.Log("timerEND");
            GetModel().Available = true;
            // TimerId 0 marks the island as having no pending timer.
            GetModel().TimerId = 0;
            // Without a marker only the model changes; CreateMarker later picks the art from
            // Available.
            if (_marker == null)
            {
                return;
            }
            _hudMarkerView.ChangeMarker(_marker.Uid, "island_marker");
        }

        private void OnPause(bool pauseState)
        {
            // Any unpause during the trip is countered by pausing again.
            if (!pauseState)
            {
                _pause.Fire(true);
            }
        }

        /// <summary>
        /// Zenject calls this during injection, which IslandsFabric does right after construction,
        /// so the flag exists before any click.
        /// </summary>
        [Inject]
        public void Initialize()
        {
            _observableIsUseActivity = (Observable<bool>)_observerManager.GetObserver<bool>("UseActivity");
        }

        public IslandModel GetModel()
        {
            return _model;
        }
    }
}
