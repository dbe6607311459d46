/*
 * View for one reward box on the game-over screen. It holds the box's index, kind and cost, shows
 * its item icon and amount, passes its index back to the manager on click, and drives open,
 * waiting and locked animations when an animator is assigned.
 */
using System;
using Acme.Helpers;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Other.UISupport;
using UnityEngine.Serialization;

namespace Survival.GameOver
{
    public partial class BoxView : MonoBehaviour
    {
        [SerializeField] private Image _video;
        [SerializeField] private GameObject _top;
        [SerializeField] private Image _item;
        [SerializeField] private Text _label;
        [SerializeField] private Button _button;
        [SerializeField] private Animator _animator;

        private int _uid;
        private Action _onComplete;

        public BoxesWindowManager.BoxKind Kind { get; set; }

        public int Cost { get; set; }

        /// <summary>
        /// A box counts as a video box when its video image's object is active, whatever Kind
        /// holds.
        /// </summary>
        public bool Video => _video.gameObject.activeSelf;

        public void Set(int index, BoxesWindowManager.BoxKind kind, int cost, string icon, string amount)
        {
            _uid = index;
            // Hides the _top object each time the box is filled.
            GameObjectHelpers.Deactivate(_top);
            UISupport.SetSprite(_item, icon);
            _label.text = amount;
            Kind = kind;
            Cost = cost;
        }

        public void Listen(Action<int> callback, Action onComplete)
        {
            // The click callback receives the index stored by Set, so Set must run before Listen.
            UiListenerHelpers.ListenClick(_button, callback, _uid);

            _onComplete = onComplete;
        }

        public void Unlisten()
        {
            UiListenerHelpers.UnlistenAll(_button);
            _onComplete = null;
        }

        public void Open()
        {
            // Each animator call is skipped when no animator is assigned, so boxes without one
            // still work.
            if(_animator != null)
            {
                _animator.SetBool("Open", true);
            }
        }

        public void IsLoading(bool state)
        {
            if(_animator != null)
            {
                _animator.SetBool("Wait", state);
            }
        }

        public void Locked()
        {
            if(_animator != null)
            {
                _animator.SetTrigger("Locked");
            }
        }
    }
}
