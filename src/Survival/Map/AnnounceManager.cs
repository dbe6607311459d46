/*
 * Opens the updates announcement window once after the app version changes. Initialize compares
 * the stored Version string with Application.version and returns when they match. Otherwise it
 * stores the new version and, if the player.gameLaunch statistic has a positive total, fires the
 * announce window's open signal. A fresh player with no launches gets the version stored but no
 * window; the next launch finds the versions equal and does nothing.
 */
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Statistics;
using Statistics.Models;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public partial class AnnounceManager : IInitializable
    {
        private readonly IDataService _dataService;
        private readonly Transitions _transitions;
        private readonly StatisticsManager _statistics;
        private readonly MapSignals.ZoomIn _zoomIn;

        public partial class Transitions
        {
            public readonly OpenSignal<UpdatesAnnounceManager> Announce;

            [Inject]
            public Transitions(WindowsController window)
            {
                // The open signal of the UpdatesAnnounceManager window is resolved once, at
                // construction.
                Announce = window.Window<UpdatesAnnounceManager>();
            }
        }
        private bool _anounceOpened;

        public AnnounceManager(IDataService dataService, Transitions transitions, StatisticsManager statistics)
        {
            _dataService = dataService;
            _transitions = transitions;
            _statistics = statistics;
        }

        public void Initialize()
        {
            if (_dataService.GetString("Version").Equals(Application.version))
            {
                return;
            }

            // The version is stored before the statistic check, so the window is offered at most
            // once per version even when it is not shown.
            _dataService.SetString("Version", Application.version);
            
            
            
            StatisticEntry entry = _statistics.GetEntry("player.gameLaunch");

            if (entry != null && entry.Total > 0)
            {
                Anounce();
            }
        }

        private void Anounce()
        {
            _transitions.Announce.Fire();
        }
    }
}
