/*
 * Holds one click action for an in-world button and runs it when OnClick is called, doing nothing
 * when no action is set.
 */
using System;
using UnityEngine;
using Survival.Widgets.UI.Button.Interfaces;

namespace Survival.Widgets.UI.Button
{
    public partial class UIWorldButton : MonoBehaviour, IWorldButton
    {
        private Action _onClick;

        public void Listen(Action onClick)
        {
            _onClick = onClick;
        }

        public void Unlisten()
        {
            // A null action makes OnClick a no-op.
            _onClick = null;
        }

        public void OnClick()
        {
            if(_onClick != null)
            {
                _onClick();
            }
        }
    }
}
