/*
 * Shows one pooled feed entry: an icon and a "+count message" label that fade in, hold, fade out
 * and then deactivate, while Update slides the entry toward a target point. Set stores the
 * content, Animate shows it at Point1, and Move retargets it as the feed shifts. The onHide
 * callback fires once the entry hides, and IsFree reports an inactive entry that is ready for
 * reuse.
 */
using System;
using DG.Tweening;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Components
{
    public partial class UIConsoleElementComponent : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _label;
        [SerializeField] private CanvasGroup _canvas;

        private Action _onHide = () => { };
        private Vector3 _position;
        private string _iconName;
        private string _text;

        // Where the element shows (its point in the feed) and the feed's own position (UIConsoleView sets both).
        public Vector3 Point1;
        public Vector3 Point2;

        public Action OnHide
        {
            set { _onHide = value; }
        }

        public void Set(string message, string icon, int count)
        {
            _iconName = icon;
            // E.g. count 3 and message "Wood" give "+3 Wood".
            _text = $"+{count} {message}";
        }

        public void Animate()
        {
            // Start and target are both Point1, so Update does not move the entry until Move sets
            // a new target.
            _position = Point1;
            Show(Point1, _iconName, _text, _onHide);
        }

        public void Show(Vector3 position, string icon, string text, Action onHide)
        {
            _onHide = onHide;

            transform.position = position;

            _icon.SetSprite(icon);
            _label.text = text;

            // Timeline: fade in over 0.2 s, hold for 1 s, fade out over 0.4 s, then Hide, about
            // 1.6 s in all.
            Sequence sequence = DOTween.Sequence();
            _canvas.alpha = 0.0f;
            gameObject.SetActive(value: true);
            sequence.Append(_canvas.DoAlpha(1.0f, 0.2f));
            sequence.AppendInterval(1.0f);
            sequence.Append(_canvas.DoAlpha(0.0f, 0.4f));
            sequence.AppendCallback(Hide);
            // As the last sibling, this entry draws on top of the other entries.
            transform.SetAsLastSibling();
        }

        public void Move(Vector3 position)
        {
            this._position = position;
        }

        void Update()
        {
            if (transform.position != _position)
            {
                // Slides at 100 units per second, so a 50-unit shift takes half a second.
                transform.position = Vector3.MoveTowards(transform.position, _position, 100.0f * Time.deltaTime);
            }
        }

        public void Hide()
        {
            // Deactivating first makes IsFree true before the callback runs.
            gameObject.SetActive(value: false);
            _onHide();
        }

        public bool IsFree => !gameObject.activeSelf;
    }
}
