/*
 * HUD window that attaches its injected IHud panels through the base panel manager and loads the
 * save game when Zenject initializes it. Listen hooks the view's initialized callback, which
 * relays to the OnInterfaceInitialized signal, and then lets the base class listen to the panels.
 * Unlisten reverses both steps.
 */
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Gui.Abstractions;
using Survival.Controllers;
using Survival.Views;
using Zenject;
using Statistics;
using Survival.Signals;

namespace Survival.Windows
{
    public class HudPanelManager : PanelWindowManager<IHud>, IInitializable
    {
        private readonly HudPanelView _view;
        private readonly SaveGameManager _save;
        private readonly PaidAdvertise _advertise;
        private readonly StatisticsManager _statisticsManager;
        private readonly PlayerManager _playerManager;
        private readonly OnInterfaceInitialized _onInterfaceInitialized;

        public HudPanelManager(
            HudPanelView view,
            List<IHud> panels,
            SaveGameManager save,
            PaidAdvertise advertise,
            StatisticsManager statisticsManager,
            PlayerManager playerManager,
            OnInterfaceInitialized onInterfaceInitialized)
                : base(view, panels)
        {
            _view = view;
            _save = save;
            _advertise = advertise;
            _statisticsManager = statisticsManager;
            _playerManager = playerManager;
            _onInterfaceInitialized = onInterfaceInitialized;
        }

        private void OnFullscreen()
        {
            // The ad result is discarded by the empty callback.
            _advertise.Show(Advertise.Fullscreen, r => { });
        }

        public override void Listen()
        {
            // The view is hooked before the panels start listening.
            _view.Listen(OnInitialized);
            base.Listen();
        }

        private void OnInitialized()
        {
            // Forwards the view's callback as a signal, so other listeners need no reference to
            // the view.
            _onInterfaceInitialized.Fire();
        }

        public override void Unlisten()
        {
            _view.Unlisten();
            base.Unlisten();
        }

        public void Initialize()
        {
            // Called through IInitializable, so the save is loaded once when the container
            // initializes this manager, not on each Listen.
            _save.Load();
        }
    }
}
