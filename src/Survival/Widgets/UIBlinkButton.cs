/*
 * A simple button that can fire Blink and Off triggers on its required Animator.
 */
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Widgets
{
    [RequireComponent(typeof(Animator))]
    public partial class UIBlinkButton : UISimpleButton
    {
        private Animator _animator;

        void Initialize()
        {
            // The Animator is looked up on first use, and RequireComponent keeps one on the
            // object.
            _animator = GetComponent<Animator>();
        }

        public void Blink()
        {
            if(_animator == null)
            {
                Initialize();
            }
            _animator.SetTrigger("Blink");
        }

        public void Off()
        {
            if(_animator == null)
            {
                Initialize();
            }
            _animator.SetTrigger("Off");
        }
    }
}
