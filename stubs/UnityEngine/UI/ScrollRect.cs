// Stand-in for Unity UI (ScrollRect): a scroll position kept in 0..1 with a real onValueChanged; no dragging.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        // A blank content child is wanted, as a scroll view always has one.
        [SerializeField] private RectTransform m_Content;
        private Vector2 _position = new Vector2(0f, 1f);

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        /// <summary>0..1 on each axis (0,1 is the top left); a change fires onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get => _position;
            set
            {
                var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == _position) return;
                _position = v;
                onValueChanged.Invoke(v);
            }
        }

        public float verticalNormalizedPosition
        {
            get => _position.y;
            set => normalizedPosition = new Vector2(_position.x, value);
        }
    }
}
