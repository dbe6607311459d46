/*
 * Runs the choice made after the player dies. Show loads the player, prices the respawn from the
 * global death count, tops up the balance on the first death and fills the view. Listen wires the
 * video, dublon and new-game options and picks the tutorial layout on the first death. Paying
 * dublons saves and reloads the Game scene. A successful video or a new game clears containers,
 * saves, and moves on through Next to the boxes window. `_noNeedVideoEnd` records that Next has
 * already run, so a later video callback does not call it again.
 */
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Save.Models;
using Statistics;
using Survival.Controllers;
using Survival.GameOver;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Survival.Windows
{
    public partial class RespawnWindowManager : AbstractWindowManager
    {
        private readonly RespawnWindowView _view;
        private readonly Transitions _transitions;
        private readonly PlayerManager _playerManager;
        private readonly LocalizationManager _localization;
        private readonly PaidAdvertise _advertise;
        private readonly LoadLevelManager.LevelManager _levelManager;
        private readonly AnalyticsManager _analytics;
        private readonly StatisticsManager _statisticsManager;
        private readonly BannerController _banner;

        private PlayerJson _player;
        private int _respawnPrice;
        private int _deathCount;
        private bool _noNeedVideoEnd;

        public RespawnWindowManager(
            RespawnWindowView view, 
            Transitions transitions, 
            PlayerManager playerManager,
            LocalizationManager localization, 
            StatisticsManager statisticsManager, 
            BannerController banner,
            PaidAdvertise advertise, 
            LoadLevelManager.LevelManager levelManager, 
            AnalyticsManager analytics) : 
            base(view)
        {
            _view = view;
            _transitions = transitions;
            _playerManager = playerManager;
            _localization = localization;
            _advertise = advertise;
            _levelManager = levelManager;
            _analytics = analytics;
            _statisticsManager = statisticsManager;
            _banner = banner;
        }

        public override void Show()
        {
            // Reset on each show, so a previous visit does not suppress Next.
            _noNeedVideoEnd = false;            
            
            _player = _playerManager.GetPlayerJson();
           
            var globalEntry = _statisticsManager.GetGlobalEntry("player.death");
            // A missing global entry counts as the first death.
            _deathCount = globalEntry != null ? globalEntry.Count : 1;
            // The price grows by 25 per earlier death: 1 death gives 100, 3 deaths give 150.
            _respawnPrice = 100 + 25 * (_deathCount - 1);

            // On the first death a balance below 100 is raised to exactly the first price, so that
            // respawn is always affordable. The grant is reported as an analytics event.
            if (_deathCount == 1 && _player.Dublon < 100)
            {
                _player.Dublon = 100;
                
                _analytics.Event("player.dublon.bonus");
            }
            
            _view.SetPlayerDublon(_player.Dublon);
            _view.SetRespawnPrice(_respawnPrice);
            
            // Makes the balance display visible.
            _view.SetDublonsVisible();

            base.Show();
        }

        public override void Listen()
        {
            _view.Listen(OnVideo, OnDublon, OnNewGame);
            
            // The first death shows the tutorial layout; later deaths show the main layout.
            if (_deathCount == 1) _view.SetTutorial();
            else _view.SetMain();
        }
        
        private void OnNewGame()
        {
            _player.RespawnType = RespawnType.NewGame;
            _playerManager.RemoveAllContainers();
            
            SavePlayer();
            
            var analyticParams = new Dictionary<string, object>
            {
                {"type", "NewGame"},
            };
            
            _analytics.Event("player.respawn", analyticParams);
            
            Next();
        }

        public void Next()
        {
            // Does nothing unless the GameOver scene is active.
            if (SceneManager.GetActiveScene().name != "GameOver")
                return;
            
            // Set before leaving, so OnVideoComplete skips its own call to Next.
            _noNeedVideoEnd = true;
            
            _view.Unlisten();
            _banner.Hide();
            
            _transitions.Boxes.Fire();
        }

        private void OnDublon()
        {
            // Payment needs balance ≥ price; for example 120 against 125 only shakes the button.
            if (_player.Dublon >= _respawnPrice)
            {
                _banner.Hide();
                // Unlike the video and new-game paths, this path leaves the containers in place
                // before saving.
                _player.Dublon -= _respawnPrice;
                _player.RespawnType = RespawnType.Dublon;
                
                var analyticParams = new Dictionary<string, object>
                {
                    {"type", "Dublon"},
                };
            
                _analytics.Event("player.respawn", analyticParams);
                
                GoToGame();
            }
            else
            {
                _view.BlockedDublon();
            }
        }
        
        private void OnVideo()
        {
            // The result comes back through OnVideoComplete.
            _advertise.Show(Advertise.Video, OnVideoComplete);
        }
        
        private void OnVideoComplete(AdvertiseResult result)
        {
            // Any result other than Success shakes the video button and changes no player state.
            if (result != AdvertiseResult.Success)
            {
                _view.BlockedVideo();
                return;
            }
            
            _player.RespawnType = RespawnType.Video;
            _playerManager.RemoveAllContainers();

            SavePlayer();
            var analyticParams = new Dictionary<string, object>
            {
                {"type", "Video"},
            };
            
            _analytics.Event("player.respawn", analyticParams);
            _analytics.Event("ad.impression.vast", new Dictionary<string, object>()
            {
                {"placement", "death"},
            });

            // Next runs only if nothing else has already run it.
            if (!_noNeedVideoEnd)
                Next();
        }
        
        private void SavePlayer()
        {
            // Every respawn path marks the player as dead and empties SavedItems before saving.
            _player.IsDie = true;
            _player.SavedItems = new List<Ingredient>();
            
            _playerManager.Save();
        }
        
        private void GoToGame()
        {
            SavePlayer();
            
            // SavePlayer runs first, so the Game scene loads the updated record.
            _levelManager.LoadScene("Game");
        }
        
        private static void RateUs()
        {
            Application.OpenURL("market://details?id=YOUR_APP_ID");
        }
        
        private void OnShare()
        {
            RateUs();
        }
        
        public partial class Transitions
        {
            public readonly OpenSignal<BoxesWindowManager> Boxes;

            [Inject]
            public Transitions(WindowsController window)
            {
                Boxes = window.Window<BoxesWindowManager>();
            }
        }
    }
}
