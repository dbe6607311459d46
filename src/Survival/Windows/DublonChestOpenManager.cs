/*
 * Runs a reward window that grants a random amount of dublons after the player watches a rewarded
 * video. The amount is rolled once at construction and shown on the view when Listen wires the
 * close and video buttons. It is credited to the saved player only when the video callback reports
 * success. On success it also records statistics, shows an interstitial, closes the window, resets
 * the screen state and destroys the current drop container; with no connection it goes back and
 * opens the no-internet alert.
 */
using System;
using UnityEngine;
using Zenject;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Helpers;
using Survival.Views.UIView;
using Survival.Signals;
using Survival.Views.PrimitiveView.Models;
using Other.UISupport;
using Acme.Localization.Controllers;

namespace Survival.Windows
{
    public class DublonChestOpenManager : AbstractWindowManager
    {
        private readonly UIDublonChestOpenView _view;
        private readonly Transitions _transitions;
        private readonly TestAdvSwitch _advSwitch;
        private readonly PaidAdvertise _advertise;
        private readonly StatisticsInc _statisticsInc;
        private readonly InterstitialController _interstitialController;
        private readonly ScreenStateChange _stateChange;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly SaveGameManager _saveGame;
        private readonly UIHudControlsPanel _uiHud;
        private readonly LocalizationManager _localization;
        private readonly DropContainerManager _containerManager;

        /// <summary>
        /// Reward amount shown in the window and credited on success; it is fixed for the life of
        /// this manager.
        /// </summary>
        private int _value;
        /// <summary>
        /// Last value reported by the advertising switch listener.
        /// </summary>
        private bool _isAdvEnable;

        public DublonChestOpenManager(
            UIDublonChestOpenView view,
            TestAdvSwitch advSwitch,
            PaidAdvertise advertise,
            StatisticsInc statisticsInc,
            InterstitialController interstitialController,
            ScreenStateChange stateChange,
            StatisticsAdd statisticsAdd,
            SaveGameManager saveGame,
            UIHudControlsPanel uiHud,
            LocalizationManager localization,
            DropContainerManager containerManager,
            Transitions transitions)
                : base(view)
        {
            _view = view;
            _transitions = transitions;
            _advSwitch = advSwitch;
            _advertise = advertise;
            _statisticsInc = statisticsInc;
            _interstitialController = interstitialController;
            _stateChange = stateChange;
            _statisticsAdd = statisticsAdd;
            _saveGame = saveGame;
            _uiHud = uiHud;
            _localization = localization;
            _containerManager = containerManager;
            // The int overload of Random.Range excludes the upper bound, so the reward is 10 to
            // 99.
            _value = UnityEngine.Random.Range(10, 100);
        }

        public override void Listen()
        {
            // The view calls OnClose for the close button and OnVideo for the video button.
            _view.Listen(OnClose, OnVideo);
            string text = _value.ToString();
            _view.SetText(text.ToUpper());
            // Paired with the Unlisten in Unlisten, so the switch never holds a handler after the
            // window stops listening.
            _advSwitch.Listen(AdvSwitch);
        }

        public override void Unlisten()
        {
            base.Unlisten();
            _advSwitch.Unlisten(AdvSwitch);
        }

        private void OnClose()
        {
            _transitions.Back.Fire();
        }

        private void AdvSwitch(bool isAdvEnable)
        {
            _isAdvEnable = isAdvEnable;
        }

        private void OnVideo()
        {
            // Show returns a result at once; NoConnect is handled here, and other outcomes arrive
            // later through OnComplete.
            if (_advertise.Show(Advertise.Video, OnComplete) == AdvertiseResult.NoConnect)
            {
                //Notify noInternet
                _transitions.Back.Fire();
                _transitions.NoInternet.Fire("NoInternet");
            }
        }

        private void OnComplete(AdvertiseResult advertiseResult)
        {
            // Failed has an empty case, so the window stays open and nothing is credited.
            switch (advertiseResult)
            {
                case AdvertiseResult.Success:
                    //item
                    _saveGame.GetPlayer().Dublon += _value;
                    // With a reward of 57 the popup text is "+57 " followed by the localized
                    // dublon name.
                    _uiHud.ShowItemGet(new ItemAdd(UISupport.GetSprite("coins_chest_01"), $"+{_value} {_localization.Get("Dublon", "Name")}"));
                    //stat
                    _statisticsAdd.Fire("player.collected.dublon", _value);
                    _statisticsInc.Fire("player.loot.Dublons");

                    _interstitialController.Show();

                    //transition
                    _transitions.Back.Fire();
                    // The window is closed before the screen state is reset and the container that
                    // offered the chest is destroyed.
                    _stateChange.Fire(ScreenState.None);
                    _containerManager.DestroyCurrent();
                    break;
                case AdvertiseResult.NoConnect:
                    _transitions.Back.Fire();
                    _transitions.NoInternet.Fire("NoInternet");
                    break;
                case AdvertiseResult.Failed:
                    break;
            }
        }

        /// <summary>
        /// Groups the back signal with the opener for the attention popup that receives the
        /// "NoInternet" key.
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
    }
}
