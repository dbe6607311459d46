/*
 * Low-health alert window that pauses the game on show and shows health as a whole percentage.
 * Closing fires back and unpauses. The inventory button closes the alert the same way, then sets
 * and reports the Backpack screen state, logs a ui.open analytics event and opens the backpack
 * window. Transitions holds the backpack opener taken from the windows controller.
 */
using UnityEngine;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Zenject;
using Survival.Models;
using Survival.Views.UIView;
using Observer.Models;

namespace Survival.Windows
{
    public partial class HpAlertManager : AbstractWindowManager
    {
        private readonly UIHpAlertView _view;
        private readonly OnBack _onBack;
        private readonly PlayerStatus _status;
        private readonly Installers.Pause _onPause;
        private readonly Transitions _transitions;
        private readonly Signals.ScreenStateChange _screenState;
        private readonly AnalyticsManager _analytics;

        /// <summary>
        /// Reads and writes go through the observable, so setting the state also calls SetValue on
        /// it.
        /// </summary>
        private ScreenState _state
        {
            get => _observableScreenState.Value;
            set { _observableScreenState.SetValue(value); }
        }

        private Observable<ScreenState> _observableScreenState = new Observable<ScreenState>(nameof(ScreenState), true);

        public HpAlertManager(
            UIHpAlertView view,
            OnBack onBack,
            PlayerStatus status,
            Installers.Pause onPause,
            Transitions transitions,
            Signals.ScreenStateChange screenState,
            AnalyticsManager analytics)
                : base(view)
        {
            _view = view;
            _onBack = onBack;
            _status = status;
            _onPause = onPause;
            _transitions = transitions;
            _screenState = screenState;
            _analytics = analytics;
        }

        public override void Listen()
        {
            _view.Listen(OnClose, OnInventory);
        }

        private void OnClose()
        {
            _onBack.Fire();
            _onPause.Fire(false);
        }

        private void OnInventory()
        {
            // The alert is closed and the game unpaused before the backpack opens.
            OnClose();

            _state = ScreenState.Backpack;
            _screenState.Fire(_state);
            // Uses the same event name and payload as the inventory button in the hunger and
            // thirst alert.
            _analytics.Event("ui.open", new() { { "name", "backpack.open" } });
            _transitions.Backpack.Fire("InventoryInfo");
        }

        public override void Show()
        {
            // Truncated, not rounded: a normalized health of 0.237 shows as 23.
            int hp = (int)(_status.Health.Normalized() * 100);
            _view.SetHp(hp);
            // The pause is fired before the base window is shown.
            _onPause.Fire(true);
            base.Show();
        }

        public partial class Transitions
        {
            public readonly OpenSignal<BackpackManager, string> Backpack;

            public Transitions(WindowsController window)
            {
                Backpack = window.Window<BackpackManager, string>();
            }
        }
    }
}
