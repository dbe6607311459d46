/*
 * The starting "Raft" location. Its view's button leaves the map: it ends the map timer, sends the
 * view time and a play-button analytics event, and loads the "Game" scene. Listen also labels the
 * button "StartNewGame" on a first launch and "Resume" otherwise.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Gui.Interfaces;
using LoadLevelManager;
using Other;
using Statistics;
using Zenject;

namespace Survival.Map
{
    public partial class RaftLocationController : ILocation, IPanel
    {
        private readonly LocationView _view;
        private readonly LevelManager _levelManager;
        private readonly AnalyticsManager _analitics;
        private readonly StatisticsManager _statistics;

        public RaftLocationController([Inject(Id = "Raft")] LocationView view, LevelManager levelManager, 
            AnalyticsManager analitics, StatisticsManager statistics)
        {
            _view = view;
            _levelManager = levelManager;
            _analitics = analitics;
            _statistics = statistics;
        }
        
        public string Uid => "Raft";
        
        public void Attach(UnityEngine.Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen(OnButton);
            // The cast needs the view injected under id "Raft" to be a RaftLocationView, and
            // throws an InvalidCastException if it is not.
            var buttonUid = GetButtonUid();
            ((RaftLocationView) _view).SetButtonName(buttonUid);
        }

        #region project realization
        /// <summary>
        /// A launch counts as the first only when the local launch count is 0 and there is no
        /// global launch entry.
        /// </summary>
        private string GetButtonUid()
        {
            if (_statistics.Get("player.gameLaunch") == 0 && _statistics.GetGlobalEntry("player.gameLaunch") == null)
                return "StartNewGame";
            return "Resume";
        }
        #endregion

        public void Unlisten()
        {
            _view.Unlisten();
        }

        public UnityEngine.Vector3 GetPosition()
        {
            return _view.GetPosition();
        }

        /// <summary>
        /// CloseWindow ends the timer that MapManager started with TimeManager.OpenWindow. The
        /// elapsed time is sent under "Time" before the scene load.
        /// </summary>
        public void OnButton()
        {
            var closeTime = TimeManager.CloseWindow();
            var parameters = new Dictionary<string, object>
            {
                {"Time", closeTime}
            };
            _analitics.Event("window.look.Map", parameters);
            _analitics.Event("game.session.start.playbutton");
            
            _levelManager.LoadScene("Game");
        }

        public void SetState(bool state)
        {
            _view.SetState(state);
        }
    }    
}
