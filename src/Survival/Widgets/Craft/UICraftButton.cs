/*
 * A craft button that plays a craft animation when clicked while active. Listen routes the base
 * click callback to AnimateCraft. AnimateCraft runs only when the button is activated and not
 * already playing; it sets Playing, fires the Action trigger and calls the start callback.
 * OnAnimationDone clears Playing and calls the done callback, and Unlisten calls it too if an
 * animation is cut short.
 */
using DG.Tweening;
using Survival.Widgets.UI.Button;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets.Craft
{
    public partial class UICraftButton : UISimpleButton
    {
        [SerializeField] private Image _image;
        [SerializeField] private Sprite _active;
        [SerializeField] private Sprite _deactive;
        [SerializeField] private Text _label;
        [SerializeField] private Color _activeColor = Color.white;
        [SerializeField] private Color _inactiveColor = Color.gray;
        [SerializeField] private Animator _anim;

        private bool _isActive;
        private Action _onCraftStart;
        private Action _actionDone;

        public bool Playing { get; private set; }

        public UICraftButton()
        {
            // A no-op default lets Unlisten and OnAnimationDone call the done callback before any
            // Listen.
            _actionDone = () => { };
        }

        public void Activate()
        {
            _isActive = true;
            _image.sprite = _active;
            _label.DOColor(_activeColor, 0.25f);
        }

        public void Deactivate()
        {
            _isActive = false;
            _image.sprite = _deactive;
            _label.DOColor(_inactiveColor, 0.25f);
        }

        public void Listen(Action onCraftStart, Action onCraftDone)
        {
            // This overwrites the base click callback, so a handler from an earlier Listen(Action)
            // stops firing.
            _callback = AnimateCraft;
            _onCraftStart = onCraftStart;
            _actionDone = onCraftDone; 
        }

        public override void Unlisten()
        {
            base.Unlisten();

            if(Playing)
            {
                Playing = false;
                // Calls the done callback so that a listener waiting on an interrupted craft still
                // receives it.
                _actionDone();
            }

            _actionDone = () => { };
        }

        public void AnimateCraft()
        {
            if(_isActive == false)
            {
                return;
            }

            if(Playing == true)
            {
                return;
            }

            Playing = true;
            _anim.SetTrigger("Action");
            _onCraftStart();
        }

        void OnAnimationDone()
        {
            Playing = false;
            _actionDone();
        }
    }
}
