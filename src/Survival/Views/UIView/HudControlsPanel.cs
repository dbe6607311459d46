/*
 * In-game HUD with a look touchpad, a move joystick, the action button with its icon and blink
 * state, a power bar, menu buttons, a dublon timer and an item-gained notice. Listen binds the
 * inputs to a player and each button to a callback, keeping the backpack and exit callbacks for
 * OnHideBelt and the Escape key. While the tutorial is running, touches drive tutorial steps: a
 * move touch reports "Move" two seconds later, and a look touch subscribes to step completion
 * until "Look" arrives. LateUpdate watches Escape while exactly one window is open.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using DG.Tweening;
using Installers;
using Other.UISupport;
using Survival.Signals;
using Survival.Views.PrimitiveView.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Survival.Windows;
using Survival.Widgets.UI.Controll;
using Survival.Views.PrimitiveView;
using Acme.Joys;
using UnityEngine.EventSystems;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.UIView
{
    public partial class UIHudControlsPanel : AbstractPanel
    {
        #region Fields

        [SerializeField] private Image _actionImage = null;

        [Header("----- Controls -----")]
        [SerializeField] private UITouchpad _joystickLook = null;
        [SerializeField] private UIJoystick _joystickMove = null;
        [SerializeField] private UIAudioButton _actionButton = null;
        [SerializeField] private UIPowerBar _power = null;
        [SerializeField] private UIAudioButton _pauseButton = null;
        [SerializeField] private UIAudioButton _mapButton = null;
        [SerializeField] private UIAudioButton _backpackButton = null;
        [SerializeField] private UIAudioButton _craftingButton = null;
        [SerializeField] private UIAudioButton _buttonDubli = null;
        [SerializeField] private SplashView _itemAdd = null;
        [SerializeField] private Tutorial.UITutorialView _tutorialView = null;

        public UITouchpad LookTouchpad => _joystickLook;
        public UIJoystick MoveTouchpad => _joystickMove;

        [Inject] private TutorialStepDone _stepDone;
        [Inject] private WindowsController _windows;

        [Header("----- Dublon -----")]
        [SerializeField] private Text _dublonTime = null;
        [SerializeField] private Animator _animDublonDescr = null;

        private Action _onBackpack;

        /// <summary>
        /// Last state passed to OnScreenStateChange.
        /// </summary>
        private ScreenState _opened;
        /// <summary>
        /// True while OnLookDone is subscribed to the step signal, so it is never subscribed twice.
        /// </summary>
        private bool _listenStep;
        /// <summary>
        /// Looked up lazily by SetBlink from the action image.
        /// </summary>
        private Animator _actionButtonAnimator;

        #endregion

        #region Base

        /// <summary>
        /// Both inputs stop moving before they are unlistened through their IJoypad components, so
        /// no motion stays applied.
        /// </summary>
        public override void Unlisten()
        {
            LookTouchpad.StopMove();
            MoveTouchpad.StopMove();

            _joystickLook.GetComponent<Acme.Interfaces.IJoypad>().Unlisten();
            _joystickMove.GetComponent<Acme.Interfaces.IJoypad>().Unlisten();

            _actionButton.Unlisten();
            _pauseButton.Unlisten();
            _mapButton.Unlisten();
            _backpackButton.Unlisten();
            _craftingButton.Unlisten();
            _buttonDubli.Unlisten();
        }

        #endregion

        #region Listen

        public void Listen(JoysPlayer player, Action onPause, Action onMap, Action onBackpack, Action onCrafting,
            Action onAction, Action<bool, PointerEventData> onPress, Action onDubli, Action onExitGame)
        {
            // Kept so OnHideBelt can rewire the backpack button and LateUpdate can call the exit
            // action.
            _onBackpack = onBackpack;
            _exitGame = onExitGame;

            LookTouchpad.Listen(player);
            MoveTouchpad.Listen(player);

            _actionButton.Listen(onAction, onPress);
            _pauseButton.Listen(onPause);
            _mapButton.Listen(onMap);
            _backpackButton.Listen(onBackpack);
            _craftingButton.Listen(onCrafting);
            _buttonDubli.Listen(onDubli);

            // Tutorial hooks are added only if the tutorial has already started when Listen runs.
            if (Tutorial.UITutorialView.IsStart)
            {
                ListenTutorial();
            }
        }

        private void ListenTutorial()
        {
            // Move uses += and look uses =, so the look assignment replaces any handler already on
            // OnTouch; OnTouchLook later clears it by assigning null.
            MoveTouchpad.OnTouch += OnTouchMove;
            LookTouchpad.OnTouch = OnTouchLook;

            _tutorialView.Listen();
            _tutorialView.StartTutorial();
        }

        /// <summary>
        /// Acts once: clearing OnTouch stops later look touches, and the step listener is added
        /// only if it is not already subscribed.
        /// </summary>
        private void OnTouchLook()
        {
            LookTouchpad.OnTouch = null;
            if (!_listenStep)
            {
                _stepDone.Listen(OnLookDone);
                _listenStep = true;
            }
        }

        /// <summary>
        /// Other step uids are ignored; on "Look" the handler unsubscribes itself.
        /// </summary>
        private void OnLookDone(string stepUid)
        {
            if (stepUid == "Look")
            {
                if (_listenStep)
                {
                    _stepDone.Unlisten(OnLookDone);
                    _listenStep = false;
                }
            }
        }

        /// <summary>
        /// Unsubscribes on the first move touch. After a two-second DOTween delay it stops movement
        /// and reports the "Move" step.
        /// </summary>
        private void OnTouchMove()
        {
            MoveTouchpad.OnTouch -= OnTouchMove;
            DOVirtual.DelayedCall(2.0f, () =>
            {
                MoveTouchpad.StopMove();
                _stepDone.Fire("Move");
            });
        }

        #endregion

        public void SetDublonButton(bool active)
        {
            // Returns quietly when the button or its GameObject reference is missing.
            if (_buttonDubli == null || _buttonDubli.gameObject == null)
            {
                return;
            }
            
            _buttonDubli.gameObject.SetActive(active);
            // Moves the button to first place in its parent's child order.
            _buttonDubli.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// The amount is clamped to 0..1, so 1.3 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public void SetPower(float amount)
        {
            _power.Set(Mathf.Clamp(amount, 0.0f, 1.0f));
        }

        public void SetAction(string icon)
        {
            _actionImage.sprite = UISupport.GetSprite(icon);
        }

        /// <summary>
        /// Hiding the belt cuts the backpack button off from its callback; showing the belt rewires
        /// the callback kept from Listen.
        /// </summary>
        public void OnHideBelt(bool isBeltHide)
        {
            if (!isBeltHide)
            {
                _backpackButton.Listen(_onBackpack);
            }
            else
            {
                _backpackButton.Unlisten();
            }
        }

        /// <summary>
        /// Any state other than Undefined stops the move joystick, so movement does not continue
        /// while a screen is open.
        /// </summary>
        public void OnScreenStateChange(ScreenState screenState)
        {
            _opened = screenState;
            if (_opened != ScreenState.Undefined)
            {
                MoveTouchpad.StopMove();
            }
        }

        #region Dublon

        public void DublonClose()
        {
            // DOKill(true) completes any running tween first, so repeated calls do not stack
            // shakes. The new shake then lasts 0.2 s with strength 1, vibrato 10, randomness 90,
            // no snapping and a fade-out.
            _buttonDubli.transform.DOKill(true);
            _buttonDubli.transform.DOShakePosition(0.2f, 1f, 10, 90, false, true);
        }

        public void SetDublonTime(string time)
        {
            _dublonTime.text = time;
        }

        #endregion

        #region Upper Notify

        public void ShowItemGet(ItemAdd item)
        {
            if (_itemAdd == null)
            {
                return;
            }
            _itemAdd.ShowItemGet(item);
        }

        #endregion

        public void ShowDublonDescription()
        {
            _animDublonDescr.SetTrigger("Show");
        }

        /// <summary>
        /// The animator is looked up on the action image and cached. While none is found, each call
        /// retries the lookup and then does nothing.
        /// </summary>
        public void SetBlink(bool cond)
        {
            if (_actionButtonAnimator == null)
            {
                _actionButtonAnimator = _actionImage.GetComponent<Animator>();
            }

            if (_actionButtonAnimator == null)
            {
                return;
            }

            _actionButtonAnimator.SetBool("Cond", cond);
        }
        
        /// <summary>
        /// Set by Listen; LateUpdate invokes it.
        /// </summary>
        Action _exitGame;
        private void LateUpdate()
        {
            // Escape triggers the exit action only when the window controller reports exactly one
            // open window. Listen must have run first, because it sets _exitGame.
            if (_windows.OpenWindows() == 1)
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    _exitGame();
                }
            }
        }

        public void ShowMapButton(bool show)
        {
            _mapButton.gameObject.SetActive(show);
        }
    }
}
