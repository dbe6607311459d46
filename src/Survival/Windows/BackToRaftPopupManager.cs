/*
 * A popup manager that asks whether to return to the raft. Dismissing it fires the back signal;
 * confirming records a statistic, disables fishing and loads the scene named "Game".
 */
using LoadLevelManager;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Statistics.Signals;
using Survival.Activities;
using Survival.Views.UIView;

namespace Survival.Windows
{
    public class BackToRaftPopupManager : AbstractWindowManager, IPopUp
    {
        private readonly UIBackToRaftPopup _view;
        private readonly OnBack _onBack;
        private readonly Fishing _fishing;
        private readonly StatisticsInc _statisticsInc;
        private readonly LevelManager _levelManager;

        public BackToRaftPopupManager(UIBackToRaftPopup view, LevelManager levelManager,
            OnBack onBack, Fishing fishing, StatisticsInc statisticsInc) : base(view)
        {
            _view = view;
            _onBack = onBack;
            _fishing = fishing;
            _statisticsInc = statisticsInc;
            _levelManager = levelManager;
        }

        public override void Listen()
        {
            // The view takes three callbacks; the first two both just go back, and only the third
            // leaves for the raft.
            _view.Listen(OnClose, OnClose, OnBackToRaft);
        }

        private void OnClose()
        {
            _onBack.Fire();
        }

        private void OnBackToRaft()
        {
            _statisticsInc.Fire("click.return.raft");
            // Fishing is disabled before the scene load starts.
            _fishing.Disable();
            _levelManager.LoadScene("Game");
        }
    }
}
