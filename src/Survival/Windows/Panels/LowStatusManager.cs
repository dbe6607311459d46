/*
 * Watches hunger, thirst and health each step and raises event messages and the HP alert.
 * Initialize must run before Step, because it builds the Param list from EventParams and loads the
 * player JSON that Step reads. A status that reaches zero fires one Start message, tracked in
 * _isShow, and each threshold fires its Timer message once per Param. Eating or drinking resets
 * those flags and sends Finish. Signal subscriptions are made in the constructor and dropped when
 * the level unloads.
 */
using System.Collections.Generic;
using Things.Models;
using UnityEngine;
using Zenject;
using Acme.Gui.Controllers;
using Spreadsheets.Stepables;
using Survival.Models;
using Observer;
using Observer.Interfaces;
using Survival.Controllers;
using Survival.Signals;
using Save.Models;
using LoadLevelManager.Signals;

namespace Survival.Windows.Panels
{
    public partial class LowStatusManager : IStepable, IInitializable
    {
        private readonly Transitions _transitions;
        private readonly PlayerStatus _statusPlayer;
        private readonly Swimming _onSwimming;
        private readonly PlayerManager _playerManager;
        private readonly EventMessage _eventMessage;
        private readonly Consume _onConsume;
        private readonly ObserverManager _observerManager;
        private readonly UnloadLevel _unloadLevel;
        private readonly EventParams _eventParams;
        private bool _isSwim;
        /// <summary>
        /// Uids of statuses whose zero message has been started; it is cleared per status when a
        /// consumed item restores that status.
        /// </summary>
        private readonly HashSet<string> _isShow = new HashSet<string>();
        /// <summary>
        /// Null until Initialize runs SetParams.
        /// </summary>
        private Param[] _params;
        private PlayerJson _player;
        private IObserver<bool> _isUseActivity;
        private ScreenStateChange _screenState;
        private bool _isAlreadyOpenAlert;
        
        /// <summary>
        /// Set to false in Initialize and not changed anywhere else in this class.
        /// </summary>
        public bool IsPaused { get; private set; }

        public LowStatusManager(
            Transitions transitions,
            PlayerStatus statusPlayer,
            Swimming onSwimming,
            PlayerManager playerManager,
            EventParams eventParams,
            EventMessage eventMessage,
            Consume onConsume,
            ObserverManager observerManager,
            UnloadLevel unloadLevel,
            ScreenStateChange screenState)
        {
            _transitions = transitions;
            _statusPlayer = statusPlayer;
            _onSwimming = onSwimming;
            _playerManager = playerManager;
            _eventParams = eventParams;
            _eventMessage = eventMessage;
            _onConsume = onConsume;
            _observerManager = observerManager;
            _unloadLevel = unloadLevel;
            _screenState = screenState;

            // Observer looked up by the "UseActivity" key; a true value suppresses the health
            // alert.
            _isUseActivity = _observerManager.GetObserver<bool>("UseActivity");

            // Each subscription here is removed in OnUnloadLevel.
            _onConsume.Listen(CheckStatusOnConsume);
            _onSwimming.Listen(OnSwim);
            _unloadLevel.Listen(OnUnloadLevel);
        }

        public void Step()
        {
            // Zero checks run before threshold checks for hunger and thirst on every step,
            // whatever the gating below.
            CheckStatusFor0(_statusPlayer.Hunger);
            CheckStatusFor0(_statusPlayer.Thirst);
            CheckStatusForEvents(_statusPlayer.Hunger);
            CheckStatusForEvents(_statusPlayer.Thirst);

            // The health alert is checked only when IsDoneTutorial is false, the player is not
            // swimming and UseActivity is false.
            if (_player.IsDoneTutorial || _isSwim || _isUseActivity.Value)
                return;

            if (CheckStatus(_statusPlayer.Health))
            {
                _transitions.HpAlertManager.Fire();
                // The screen state is set to Pause right after the HP alert is opened.
                _screenState.Fire(ScreenState.Pause);
            }
        }

        private void OnUnloadLevel()
        {
            _onConsume.Unlisten(CheckStatusOnConsume);
            _onSwimming.Unlisten(OnSwim);
            _unloadLevel.Unlisten(OnUnloadLevel);
        }

        private void OnSwim(bool isSwim)
        {
            _isSwim = isSwim;
        }

        private void CheckStatusOnConsume(Item item)
        {
            if (item.OnConsume.Hunger > 0)
            {
                foreach (var param in _params)
                {
                    // Item values are on a 0 to 100 scale. With hunger at 0.2 and an item giving
                    // 30, the projected value is 0.5, so a 0.4 threshold is re-armed and a 0.6
                    // threshold keeps its flag.
                    if (param.EventParam.Status != "Hunger" || _statusPlayer.Hunger.Normalized() + item.OnConsume.Hunger / 100f <= param.EventParam.Value)
                        continue;

                    param.IsHappen = false;
                }

                // Finish is sent for any item with positive hunger, even if no zero message was
                // started.
                _eventMessage.Fire("Hunger0", EventMessageType.Finish);
                _isShow.Remove("Hunger");
            }

            if (item.OnConsume.Thirst > 0)
            {
                foreach (var param in _params)
                {
                    if (param.EventParam.Status != "Thirst" || _statusPlayer.Thirst.Normalized() + item.OnConsume.Thirst / 100f <= param.EventParam.Value)
                        continue;

                    param.IsHappen = false;
                }

                _eventMessage.Fire("Thirst0", EventMessageType.Finish);
                _isShow.Remove("Thirst");
            }
        }

        /// <summary>
        /// On a hit it advances the status's CurrentAlertStep before returning true.
        /// </summary>
        private bool CheckStatus(Status status)
        {
            if (status.Normalized() <= status.CurrentAlertNormilized())
            {
                status.CurrentAlertStep++;
                return true;
            }
            return false;
        }

        private void CheckStatusForEvents(Status status)
        {
            // Guards against a Step before Initialize.
            if (_params == null)
                return;

            foreach (var param in _params)
            {
                if (status.Uid == param.EventParam.Status && status.Normalized() <= param.EventParam.Value && param.IsHappen == false)
                {
                    _eventMessage.Fire(param.EventParam.Status + param.EventParam.MessageKey, EventMessageType.Timer);
                    param.IsHappen = true;
                    // At most one threshold message per status per step, and the first matching
                    // Param in order wins.
                    return;
                }
            }
        }

        private void CheckStatusFor0(Status status)
        {
            // A zero message already shown is not repeated until CheckStatusOnConsume removes the
            // Uid.
            if (_isShow.Contains(status.Uid))
                return;

            // A foreach over a null _params, before Initialize, throws NullReferenceException,
            // which is logged here instead of stopping the step.
            try
            {
                foreach (var param in _params)
                {
                    if (status.Uid == param.EventParam.Status && status.Normalized() <= 0 && _eventMessage != null)
                    {
                        // For hunger the key is "Hunger0", the same key that CheckStatusOnConsume
                        // finishes.
                        _eventMessage.Fire(param.EventParam.Status + "0", EventMessageType.Start);
                        _isShow.Add(status.Uid);
                        return;
                    }
                }
            }
            catch (System.NullReferenceException)
            {
                Debug.LogError("[LowStatusManager.CheckStatusFor0] Null");
                return;
            }
        }

        public void Initialize()
        {
            IsPaused = false;
            SetParams();
            // Step reads _player, so Step must not run before this assignment.
            _player = _playerManager.GetPlayerJson();
        }

        private void SetParams()
        {
            // Each manager makes its own Param wrappers, so the IsHappen flags are not written
            // back into EventParams.
            _params = new Param[_eventParams.Params.Length];
            for (int i = 0; i < _params.Length; i++)
                _params[i] = new Param(_eventParams.Params[i]);
        }

        public class Transitions
        {
            public readonly Acme.Gui.Signals.OpenSignal<HpAlertManager> HpAlertManager;

            public Transitions(WindowsController window)
            {
                HpAlertManager = window.Window<HpAlertManager>();
            }
        }

        private partial class Param
        {
            public readonly string Uid;
            public readonly EventParams.EventMessageParam EventParam;
            public bool IsHappen;

            public Param(EventParams.EventMessageParam eventParam)
            {
                EventParam = eventParam;
                // For example, status "Hunger" with a condition value gives a Uid of "Hunger"
                // followed by that condition.
                Uid = eventParam.Status + eventParam.Condition;
                IsHappen = false;
            }
        }
    }
}
