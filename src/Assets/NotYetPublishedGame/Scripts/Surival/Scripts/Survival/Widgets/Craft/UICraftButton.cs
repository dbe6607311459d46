using DG.Tweening;
using Survival.Widgets.UI.Button;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survival.Widgets.Craft
{
    public partial class UICraftButton : UISimpleButton
    {
        public UICraftButton()
        {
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

        public void Listen(Action onCraftStart, Action onClick)
        {
            _callback = AnimateCraft;
            _onCraftStart = onCraftStart;
            _actionDone = onClick; 
        }

        public override void Unlisten()
        {
            base.Unlisten();

            if(Playing)
            {
                Playing = false;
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
