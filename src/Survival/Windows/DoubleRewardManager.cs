/*
 * Shows the contents of a dropped container and lets the player take them as they are or watch a
 * paid video to double them. Open stores the container and fills the view. Closing grants each
 * item once and a successful video grants it twice; both paths then end in CloseWindow, which
 * records statistics, shows an interstitial, goes back, resets the screen state and destroys the
 * container. With no network the window goes back and opens the attention alert instead.
 */
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Helpers;
using Survival.Signals;
using Survival.Views.UIView;
using Zenject;

// ReSharper disable once CheckNamespace

namespace Survival.Windows
{
    public class DoubleRewardManager : AbstractWindowManager, IOpen<DropContainerManager.Container>
    {
        #region Transitions

        /// <summary>
        /// Groups the outgoing signals: going back, and opening AlertAttentionPopupManager with a
        /// string id.
        /// </summary>
        public class Transitions
        {
            public readonly OnBack Back;
            public readonly OpenSignal<AlertAttentionPopupManager, string> NoInternet;

            public Transitions(WindowsController window, OnBack onBack)
            {
                Back = onBack;
                NoInternet = window.Window<AlertAttentionPopupManager, string>();
            }
        }

        #endregion

        private readonly UIDoubleRewardView _view;
        private readonly StatisticsInc _statisticsInc;
        private readonly InterstitialController _interstitialController;
        private readonly Transitions _transitions;
        private readonly ScreenStateChange _stateChange;
        private readonly AnalyticsManager _analytics;
        private readonly DropContainerManager _containerManager;
        private readonly PaidAdvertise _advertise;
        private readonly AddItem _addItem;
        private readonly TestAdvSwitch _advSwitch;
        private DropContainerManager.Container _container;
        /// <summary>
        /// Set from the ad switch signal while the window is listening.
        /// </summary>
        private bool _isAdvEnable;

        public DoubleRewardManager(UIDoubleRewardView view,
            InterstitialController interstitialController, Transitions transitions,
            ScreenStateChange stateChange, DropContainerManager containerManager, AddItem addItem,
            AnalyticsManager analytics, PaidAdvertise advertise, TestAdvSwitch advSwitch, StatisticsInc statisticsInc)
            : base(view)
        {
            _view = view;
            _statisticsInc = statisticsInc;
            _interstitialController = interstitialController;
            _transitions = transitions;
            _stateChange = stateChange;
            _analytics = analytics;
            _containerManager = containerManager;
            _advertise = advertise;
            _addItem = addItem;
            _advSwitch = advSwitch;
        }

        public override void Listen()
        {
            _view.Listen(OnVideo, OnClose);
            _advSwitch.Listen(AdvSwitch);
        }

        public override void Unlisten()
        {
            _advSwitch.Unlisten(AdvSwitch);
        }

        /// <summary>
        /// Must run before either button is used, because both paths read _container.
        /// </summary>
        public void Open(DropContainerManager.Container container)
        {
            _container = container;
            _view.SetInventory(_container.ItemsToDrop);
            _view.Refresh();
        }

        private void AdvSwitch(bool isAdvEnable)
        {
            _isAdvEnable = isAdvEnable;
        }

        private void OnVideo()
        {
            // The video result comes back through OnCompleteVideo.
            _advertise.Show(Advertise.Vast, OnCompleteVideo);
        }

        private void OnCompleteVideo(AdvertiseResult result)
        {
            // With no network nothing is granted; the window goes back and the alert opens with
            // "NoInternet", which AlertAttentionPopupManager turns into the key
            // "Popups.NoInternet.Description".
            if (result == AdvertiseResult.NoNetwork)
            {
                _transitions.Back.Fire();
                _transitions.NoInternet.Fire("NoInternet");
            }
            else
            {
                OnComplete(result, Advertise.Vast);
            }
        }

        private void OnComplete(AdvertiseResult advertiseResult, Advertise advertise)
        {
            // Any result other than Success grants nothing and leaves the window open, so the
            // player can still close it and take the normal amount.
            if (advertiseResult != AdvertiseResult.Success) return;

            foreach (var cell in _container.ItemsToDrop.Cells)
            {
                if (cell == null || cell.Thing == null) continue; 
                // Each stack is granted doubled: a cell of 3 fires AddItem with 6 for that item's
                // id.
                _addItem.Fire(cell.Thing.Uid.Uid, 2 * cell.Quantity);
            }

            CloseWindow();

            _analytics.Event("dropContainer.boost",
                new Dictionary<string, object> {{"name", _container.Name}});

            // OnComplete is only called with Vast here, so the impression is logged as "vast".
            var advertisement = advertise == Advertise.Vast ? "vast" : "interstitial";
            _analytics.Event("ad.impression." + advertisement,
                new Dictionary<string, object> {{"placement", "container"}});
        }

        private void OnClose()
        {
            foreach (var cell in _container.ItemsToDrop.Cells)
            {
                if (cell == null || cell.Thing == null) continue; 
                // Each non-empty cell's quantity is granted unchanged.
                _addItem.Fire(cell.Thing.Uid.Uid, cell.Quantity);
            }

            CloseWindow();
        }

        /// <summary>
        /// Shared ending for both paths; the container is destroyed last, after the back signal and
        /// the screen state reset.
        /// </summary>
        private void CloseWindow()
        {
            _statisticsInc.Fire("interface.backpack.exit");
            _statisticsInc.Fire("player.loot." + _container.Uid);
            _interstitialController.Show();
            _transitions.Back.Fire();
            _stateChange.Fire(ScreenState.None);
            _containerManager.Destroy(_container);
        }
    }
}
