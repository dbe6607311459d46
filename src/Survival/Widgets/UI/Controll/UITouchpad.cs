using Acme.Interfaces;
using Acme.Joys;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survival.Widgets.UI.Controll
{
    /// <summary>
    /// A touchpad on screen: while listened to, a drag over it writes how far the finger moved this frame into the
    /// player's look axes (Yaw from the horizontal move, Pitch from the vertical one; the player's controller applies
    /// the sensitivity); a finger that rests writes zero, and the axes go back to zero when it lifts or the touchpad stops.
    /// </summary>
    public class UITouchpad : MonoBehaviour, IJoypad, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private JoysPlayer _player;
        private Vector2 _last;
        private Vector2 _dragged;
        private bool _dragging;

        /// <summary>Told when a drag over the touchpad begins (the tutorial's look step).</summary>
        public System.Action OnTouch;

        private PointerEventData _activityPointer;
        private Vector2 _activityLast;
        private float _activityFactor;

        public void Listen(JoysPlayer player)
        {
            _player = player;
        }

        public void Unlisten()
        {
            StopMove();
            _player = null;
        }

        public void StopMove()
        {
            if (_player == null)
                return;

            _player.Yaw.Value = 0;
            _player.Pitch.Value = 0;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _last = eventData.position;
            _dragging = true;
            OnTouch?.Invoke();
        }

        /// <summary>The action button is pressed (its pointer) or let go (null): while it is held, moving that
        /// finger looks around too, by the factor.</summary>
        public void OnActivityPresed(PointerEventData eventData, float factor)
        {
            _activityPointer = eventData;
            _activityFactor = factor;
            if (eventData != null)
                _activityLast = eventData.position;
            else
                StopMove();
        }

        private void Update()
        {
            if (_player == null || (_activityPointer == null && !_dragging))
                return;

            var delta = _dragged;
            _dragged = Vector2.zero;
            if (_activityPointer != null)
            {
                delta = (_activityPointer.position - _activityLast) * _activityFactor;
                _activityLast = _activityPointer.position;
            }
            _player.Yaw.Value = delta.x;
            _player.Pitch.Value = delta.y;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_player == null)
                return;

            _dragged += eventData.position - _last;
            _last = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
            _dragged = Vector2.zero;
            StopMove();
        }
    }
}
