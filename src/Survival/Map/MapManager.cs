/*
 * The map window ties the map panels together. Construction reschedules the local push
 * notifications and starts the time counter that the raft button later reads. Show attaches the
 * side, camera and event panels and shows the banner. Listen subscribes to the zoom signals,
 * starts the first-launch analytics and message, and zooms to the raft for new players or back to
 * the last location otherwise. ZoomIn and ZoomOut coordinate the camera, the markers, the chosen
 * location and the event panel, and both are ignored while a camera transition plays.
 */
using Acme.Advertising;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Other;
using Statistics;
using Survival.Controllers;
using Survival.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using LocalPushNotification;
using UnityEngine;
using UnityEngine.Rendering;

namespace Survival.Map
{
    public partial class MapManager : AbstractWindowManager, IDisposable, IOpen<string>
    {
        private readonly StatisticsManager _statistics;
        private readonly MapView _view;
        private readonly BannerController _banner;
        private readonly AnalyticsManager _analytics;
        private readonly MapSignals.LookAt _lookAt;
        private readonly MapSignals.ZoomIn _zoomIn;
        private readonly MapSignals.ZoomOut _zoomOut;
        private readonly MarkerManager _locations;
        private readonly PlayerManager _playerManager;
        private readonly IDataService _service;
        private readonly EventPanelManager _eventPanel;
        private readonly SidePanelManager _sidePanel;
        private readonly MapCameraManager _cameraManager;
        private readonly AnnounceManager _announce;
        private readonly LocalPushManager _localPushManager;
        private readonly LocalPushManager.Settings _localPushSettings;
        private readonly ExitFromGameManagerForMap _exitFromGameManager;

        /// <summary>
        /// The location currently zoomed into. ZoomOut clears it, and Listen zooms back to it if it
        /// is still set.
        /// </summary>
        private ILocation _active;

        public MapManager(StatisticsManager statistics, MapView view, BannerController banner, AnalyticsManager analytics, MapSignals.LookAt lookAt,
            MapSignals.ZoomIn zoomIn, MapSignals.ZoomOut zoomOut, MarkerManager locations, 
            PlayerManager playerManager, IDataService service, EventPanelManager eventPanel, 
            SidePanelManager sidePanel, MapCameraManager cameraManager, AnnounceManager announce, LocalPushManager localPushManager, LocalPushManager.Settings localPushSettings, ExitFromGameManagerForMap exitFromGameManager) 
            : base(view)
        {
            _statistics = statistics;
            _view = view;
            _banner = banner;
            _analytics = analytics;
            _lookAt = lookAt;
            _zoomIn = zoomIn;
            _zoomOut = zoomOut;
            _locations = locations;
            _playerManager = playerManager;
            _eventPanel = eventPanel;
            _sidePanel = sidePanel;
            _cameraManager = cameraManager;
            _announce = announce;
            _service = service;
            _eventPanel = eventPanel;
            _sidePanel = sidePanel;
            _localPushManager = localPushManager;
            _localPushSettings = localPushSettings;
            _exitFromGameManager = exitFromGameManager;
            
            // TimeManager.OpenWindow starts the timing that RaftLocationController.OnButton ends
            // with CloseWindow and reports as the map view time.
            CreateLocalPush();
            TimeManager.OpenWindow();
        }

        /// <summary>
        /// All pending pushes are cancelled first, so repeated construction does not stack
        /// notifications. Then the First and Second pushes are scheduled at random within the hours
        /// set in the settings.
        /// </summary>
        private void CreateLocalPush()
        {
            _localPushManager.CancelAllPush();
            
            _localPushManager.CreateRandomPushInHour(LocalPushIDs.First, _localPushSettings.FirstPushTime);
            _localPushManager.CreateRandomPushInHour(LocalPushIDs.Second, _localPushSettings.SecondPushTime);
        }

        /// <summary>
        /// The three sub-panels are parented to this window's transform before the base Show runs.
        /// </summary>
        public override void Show() 
        {
            _sidePanel.Attach(_view.transform);
            _cameraManager.Attach(_view.transform);
            _eventPanel.Attach(_view.transform);
            
            _banner.Show(BannerPosition.Bottom, BannerPlace.Map);
            base.Show();
        }

        public override void Listen()
        {
            _view.Listen(OnExitFromGame);
            // Counts as the first session only when the local launch count is 0 and no global
            // launch entry exists. RaftLocationController.GetButtonUid uses the same test.
            if (_statistics.Get("player.gameLaunch") == 0 && _statistics.GetGlobalEntry("player.gameLaunch") == null)
            {
                _analytics.Event("game.session.start.first");
            }
            _zoomIn.Listen(ZoomIn);
            _zoomOut.Listen(ZoomOut);
            _sidePanel.Listen();
            _cameraManager.Listen();
            _locations.Listen();

            Debug.Log($"<color=green>[MapManager] player game launch: </color>{_statistics.Get("player.gameLaunch")}");
            
            // The side panel message appears while the launch entry's total is below 2, for
            // example on a total of 0 or 1.
            if (_statistics.GetEntry("player.gameLaunch").Total < 2)
            {
                _sidePanel.ShowMessage();
            }

            // A new player is sent to "Raft" through MarkerManager.Focus, which fires the ZoomIn
            // signal and so comes back into ZoomIn here.
            if (_playerManager.IsNewPlayer)
            {
                _locations.Focus("Raft");
            }
            else if (_active != null)
            {
                ZoomIn(_active);
            }
        }

        #region project realization
        private void OnSeeAdvFullScreen()
        {
            _analytics.Event("ad.impression.interstitial", new Dictionary<string, object>
            {
                {
                    "placement", "launch"
                }
            });
        }
        #endregion

        public override void Unlisten()
        {
            _view.Unlisten();
            _zoomIn.Unlisten(ZoomIn);
            _zoomOut.Unlisten(ZoomOut);
            _sidePanel.Unlisten();
            _cameraManager.Unlisten();
            _locations.Unlisten();
        }

        /// <summary>
        /// The camera starts first, then the location becomes active, the markers hide and the
        /// event panel opens for the location's Uid. The zoom-out button is only enabled for
        /// players who are not new.
        /// </summary>
        private void ZoomIn(ILocation location)
        {
            if (_cameraManager.IsPlaying)
                return;
            
            _cameraManager.ZoomIn(location);
            _cameraManager.ActiveZoomButton(!_playerManager.IsNewPlayer);
            _active = location;
            _locations.ShowMarkers(false);
            _active.Listen();
            _active.SetState(true);

            _eventPanel.Listen();
            _eventPanel.Open(location.Uid);
        }

        /// <summary>
        /// Undoes ZoomIn in reverse: the camera zooms out, the markers show again, the location and
        /// event panel stop listening, and _active is cleared.
        /// </summary>
        private void ZoomOut()
        {
            if (_cameraManager.IsPlaying)
                return;

            if (_active == null)
                return;
            
            _cameraManager.ZoomOut();
            _locations.ShowMarkers(true);
            _active.Unlisten();
            _active.SetState(false);
            _eventPanel.Hide();
            _eventPanel.Unlisten();
            _active = null;
        }

        private void OnExitFromGame()
        {
            _exitFromGameManager.Show();
        }

        /// <summary>
        /// Disposal hides the banner that Show put up.
        /// </summary>
        public void Dispose()
        {
            _banner.Hide();
        }

        public void Open(string panel)
        {
        }
    }
}
