/*
 * Decides when to show the interstitial video ad. Show reads a persisted counter, raises it on
 * each call that qualifies, and shows the ad only on the call that brings it to two. An impression
 * event is logged when the ad succeeds. The constructor records whether the tutorial is already
 * done and keeps that flag current through the TutorialDone signal.
 */
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Spreadsheets.Stepables;
using Statistics;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;

namespace Survival.Helpers
{
    public class InterstitialController : IStepable
    {
        private const float TIME_TO_NEXT_ADV = 180f;
        private const int STEPS_TO_NEXT_ADV = 3;
        private readonly TutorialDone _tutorialDone;
        private readonly PlayerManager _playerManager;
        private readonly PaidAdvertise _advertise;
        private readonly AnalyticsManager _analytics;
        private readonly StatisticsManager _statistics;
        private readonly IDataService _dataService;
        private readonly StatisticsInc _statisticsInc;
        private bool _tutorDone;
        private float _time;
        private int _step;
        private int _showCount;
        private int _currestStartGame;

    
        public InterstitialController(TutorialDone tutorialDone, 
            PlayerManager playerManager, 
            PaidAdvertise advertise,
            AnalyticsManager analytics, 
            StatisticsManager statistics, 
            IDataService dataService,
            StatisticsInc statisticsInc)
        {
            _tutorialDone = tutorialDone;
            _playerManager = playerManager;
            _advertise = advertise;
            _analytics = analytics;
            _statistics = statistics;
            _dataService = dataService;
            _statisticsInc = statisticsInc;
            
            if (_playerManager.GetPlayerJson() != null)
            {
                _tutorDone = _playerManager.GetPlayerJson().IsDoneTutorial;
            }
            else
            {
                _tutorDone = false;
            }
            _tutorialDone.Listen(OnTutorDone);
            InitParameters();
            _time = 0f;
        }

        public void Show()
        {
            UnityEngine.Debug.Log("I want to show interstitial, can I do it?");
            UnityEngine.Debug.Log("Вход в игру: " + _statistics.GetEntry("player.gameStart").Total);
            UnityEngine.Debug.Log("Счетчик выходов из инвентаря: " + _showCount);
            // Nothing happens until the gameStart statistic has a positive total, and those calls
            // do not advance the counter.
            int currStartGame = (int)_statistics.GetEntry("player.gameStart").Total;
            if (currStartGame <= 0)
            {
                return;
            }

            // The saved counter overrides the in-memory one, so the limit holds across sessions.
            if (_dataService.Has("show.count.interstitial"))
            {
                _showCount = _dataService.GetInt("show.count.interstitial");
            }
            // Trace from a saved 0: the first call stores 1, the second stores 2 and shows the ad,
            // the third stores 3, and every call after that returns here, so there is at most one
            // ad per saved counter.
            if (_showCount > 2)
            {
                return;
            }

            _showCount++;
            _dataService.SetInt("show.count.interstitial",_showCount);
            if (_showCount != 2)
            {
                return;
            }
            
            _statisticsInc.Fire("interstitial.show");
            _advertise.Show(Advertise.InterstitialVideo, res =>
            {
                UnityEngine.Debug.Log("Interstitial show result=" + res);
                // The impression is reported only when the ad result is Success.
                if (res == AdvertiseResult.Success)
                {
                    _analytics.Event("ad.impression.interstitial", new Dictionary<string, object>{{"placement", "backpack"}});
                }
            });
        }

        private void OnSeeAdvFullScreen()
        {
            // Logs an interstitial impression with the inventory placement.
            _analytics.Event("ad.impression.interstitial", new Dictionary<string, object>{{"placement", "invetory"}});
        }

        private void InitParameters()
        {
            // Sets the next-ad time to 180 seconds after the current game time and clears the step
            // count.
            _time = UnityEngine.Time.time + TIME_TO_NEXT_ADV;
            _step = 0;
        }


        private void OnTutorDone()
        {
            _tutorDone = true;
        }

        public bool IsPaused { get; private set; }

        public void Step()
        {
        }
    }
}
