/*
 * A button that plays an optional click sound and calls its click callback when the pointer is
 * released, reporting press state through an optional press callback. Pointer down reports true
 * with the event data. Release runs Click, which reports false with null data after the click
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets.UI.Button
{
    public partial class UIAudioButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private AudioClip _onClickSound;

        [Zenject.Inject] private Other.AudioPlayer _audioPlayer;

        private Action _callback = () => { };
        private Action<bool, PointerEventData> _press = (a, b) => { };

        /// <summary>
        /// Leaves any press callback from an earlier Listen in place.
        /// </summary>
        public virtual void Listen(Action click)
        {
            _callback = click;
        }

        public virtual void Listen(Action click, Action<bool, PointerEventData> press)
        {
            _callback = click;
            _press = press;
        }

        public virtual void Listen<T>(Action<T> click, T arg)
        {
            // The argument is captured now and passed on every click.
            _callback = () => click(arg);
        }

        public virtual void Unlisten()
        {
            _callback = () => { };   
            _press = (a, b) => { };     
        }

        public void Click()
        {
            if(_onClickSound != null)
            {
                _audioPlayer.Play(_onClickSound); 
            }

            _callback();
            _press(false, null);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _press(true, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Click();
        }
    }
}
