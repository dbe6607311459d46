/*
 * Fills the game-over statistics window. Show reads the saved player record to get the death
 * reason, then reads three totals from the local statistics. It passes these totals to the view as
 * a long array in a fixed order (time, kills, resources) and shows a bottom banner before the base
 * show. The view's next button unlistens the view and opens the respawn window through the Respawn
 * signal. Transitions holds the open signals that the windows controller resolves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Acme.Advertising;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Save.Models;
using Statistics;
using Survival.Windows;
using Zenject;
using Application = UnityEngine.Application;

namespace Survival.GameOver
{
    public partial class StatisticsWindowManager : AbstractWindowManager
    {
        private readonly StatisticsWindowView _view;
        private readonly Transitions _transitions;

        private readonly IDataService _dataService;
        private readonly LocalizationManager _localization;
        private readonly StatisticsManager _statisticsManager;
        private readonly BannerController _banner;

        public StatisticsWindowManager(
            StatisticsWindowView view, 
            Transitions transitions, 
            IDataService dataService,
            LocalizationManager localization,
            StatisticsManager statisticsManager, 
            BannerController banner,
            PaidAdvertise advertise) : 
            base(view)
        {
            _view = view;
            _transitions = transitions;
            _dataService = dataService;
            _localization = localization;
            _statisticsManager = statisticsManager;
            _banner = banner;
        }
        
        public override void Show()
        {
            // The order of the three Add calls must match the indexes 0, 1 and 2 that
            // StatisticsWindowView.Show reads.
            var result = new List<long>();
            
            var player = _dataService.GetObject<PlayerJson>("Player.Data");
            
            // The total is divided by 900 and then truncated by the long cast, for example 4500
            // gives 5 and 1000 gives 1.11, shown as 1.
            var gameTime = _statisticsManager.GetLocalEntry("player.gameTime").Total / 900D;
            var sharkKills = _statisticsManager.GetLocalEntry("player.enemyKills").Total;
            var resource = _statisticsManager.GetLocalEntry("resource.collected.all").Total;
            
            result.Add((long) gameTime);
            result.Add((long) sharkKills);
            result.Add((long) resource);

            // The localization key is formatted with the player's Death value and converted to
            // upper case using the invariant culture, so the result does not depend on the device
            // locale.
            var heading = _localization.Get("GameOver.Reason", player.Death);
            _view.SetHeading(heading.ToUpper(CultureInfo.InvariantCulture));
            _view.Show(result.ToArray());
            
            _banner.Show(BannerPosition.BottomCenter, BannerPlace.CommonWindow);

            // The base show runs only after the view has been filled, so the window never appears
            // with stale text.
            base.Show();
        }
        
        public override void Listen()
        {
            _view.Listen(OnNext);
        }

        private void OnNext()
        {
            // Unlistening before firing keeps a second tap from opening the respawn window again.
            _view.Unlisten();
            _transitions.Respawn.Fire();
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
            public readonly OpenSignal<RespawnWindowManager> Respawn;
            public readonly OpenSignal<BoxesWindowManager> Boxes;

            /// <summary>
            /// Zenject builds this through the injected constructor, asking the controller for each
            /// window's open signal.
            /// </summary>
            [Inject]
            public Transitions(WindowsController window)
            {
                Respawn = window.Window<RespawnWindowManager>();
                Boxes = window.Window<BoxesWindowManager>();
            }
        }
    }
}
