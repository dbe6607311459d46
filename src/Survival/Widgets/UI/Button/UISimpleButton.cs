/*
 * A base UI button with three independent click slots: a plain action, one taking a string uid and
 * one taking an int id, plus a press callback. A click invokes every slot that is set, in that
 * order. Pointer down reports pressed true with the event data, pointer up reports false with
 * null, and Unlisten resets all of them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets.UI.Button
{
    public partial class UISimpleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Null until a Listen sets it; Unlisten sets it to a no-op instead, and subclasses may
        /// assign it directly.
        /// </summary>
        protected Action _callback;
        protected Action<bool, PointerEventData> _press = (a, b) => { };
        private Action<string> _callbackWithUid;
        private string _uid;
        private Action<int> _callbackWithId;
        private int _id;

        public virtual void Listen(Action click)
        {
            _callback = click;
        }

        /// <summary>
        /// Sets only the uid slot, so a plain click handler set earlier still fires too.
        /// </summary>
        public virtual void Listen(Action<string> click, string uid)
        {
            _callbackWithUid = click;
            _uid = uid;
        }

        public virtual void Listen(Action<int> click, int id)
        {
            _callbackWithId = click;
            _id = id;
        }

        public virtual void Listen(Action click, Action<bool, PointerEventData> press)
        {
            _callback = click;
            _press = press;
        }

        public virtual void Unlisten()
        {
            _callback = () => { };
            _press = (a, b) => { };
            _callbackWithUid = null;
            _callbackWithId = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _press(true, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _press(false, null);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Checked because _callback has no default, unlike _press.
            if(_callback != null)
            {
                _callback();
            }

            if(_callbackWithUid != null)
            {
                _callbackWithUid(_uid);
            }

            if(_callbackWithId != null)
            {
                _callbackWithId(_id);
            }
        }
    }
}
