/*
 * Base for HUD description windows. Each window moves under the HUD on Awake and to the front in
 * Start, and hides itself five seconds after Active unless its lifetime is renewed. Subclasses
 * fill in the content, store the target position and call Active. Draw then places the arrow on
 * the window edge that faces the target and makes the window fully opaque. Hide clears the active
 * flag, sets alpha to zero and deactivates the object.
 */
using Acme.Gui;
using Survival.Models;
using UnityEngine;

namespace InteractableDescription.Views
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract partial class BaseDescription : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private RectTransform _arrow;
        /// <summary>The margin between the window's edge and its arrow.</summary>
        [SerializeField] private float _offset;

        /// <summary>
        /// Callback that subclasses run from their Hide overrides; this base Hide never calls it.
        /// </summary>
        protected System.Action _onHide;
        /// <summary>
        /// World position the arrow points at, stored by subclass Init methods.
        /// </summary>
        protected Vector3 _target;
        protected bool _moveable;

        private RectTransform _rectTransform;
        /// <summary>
        /// Set by Active; Tick hides the window once more than five seconds have passed since
        /// _activeTime.
        /// </summary>
        private bool _active;
        private float _activeTime;
        /// <summary>
        /// The window size that the thresholds and offsets were last computed for; they are
        /// recomputed only when the size changes. It starts at zero, so a window of size zero never
        /// gets them filled in.
        /// </summary>
        private Vector2 _oldSize;
        private float _dotRL;
        private float _dotUD;
        private float _xOffsetMax;
        private float _xOffsetMin;
        private float _yOffsetMax;
        private float _yOffsetMin;
        private Vector3 _currentPosition;

        public abstract InteractableDescription.Enums.DescriptionType Type { get; }

        private void Awake()
        {
            SetTransform();
        }

        /// <summary>
        /// Needs a UIHudInterface in the scene when Awake runs, otherwise the lookup returns null
        /// and the call throws. The false argument keeps local layout values, and subclasses can
        /// pick another parent.
        /// </summary>
        protected virtual void SetTransform()
        {
            transform.SetParent(FindObjectOfType<UIHudInterface>().transform, false);

        }

        protected virtual void LateStart() { }

        private void Start()
        {
            // The last sibling draws above the other children; LateStart then gives subclasses a
            // hook after that.
            transform.SetAsLastSibling();
            LateStart();
        }

        /// <summary>
        /// Calculate reads _rectTransform, so it is cached here before the call.
        /// </summary>
        protected void Init(Vector3 target, bool moveable = false)
        {
            _target = target;

            _rectTransform = (RectTransform) transform;
            _moveable = moveable;

            Calculate();
        }

        protected virtual void Active()
        {
            gameObject.SetActive(true);
            _active = true;
            _activeTime = Time.time;
        }

        /// <summary>
        /// Places the arrow again using the stored target, so a subclass Init must have set _target
        /// first.
        /// </summary>
        public virtual void Draw()
        {
            Init(_target, _moveable);
            _canvasGroup.alpha = 1f;
        }


        private void Calculate()
        {
            // A window without an arrow skips placement entirely.
            if (_arrow == null) return;

            Vector2 dist;

            if (_oldSize != _rectTransform.rect.size)
            {
                dist = new Vector2(_rectTransform.rect.size.x / 2f, _rectTransform.rect.size.y / 2f);

                // For a 400 by 300 window the unit half-diagonal is (0.8, 0.6), which gives _dotRL
                // 0.6 and _dotUD 0.8.
                _dotRL = Vector3.Dot(dist.normalized, Vector3.up);
                _dotUD = Vector3.Dot(dist.normalized, Vector3.right);

                // The arrow sits _offset outside the window's edges: with width 400 and _offset 10
                // the x limits are -210 and 210.
                _xOffsetMax = _rectTransform.rect.size.x / 2f + _offset;
                _xOffsetMin = -_rectTransform.rect.size.x / 2f - _offset;
                _yOffsetMax = _rectTransform.rect.size.y / 2f + _offset;
                _yOffsetMin = -_rectTransform.rect.size.y / 2f - _offset;
                _oldSize = _rectTransform.rect.size;
            }

            // The target in the window's local space, so every direction is measured from the
            // window's pivot.
            var localPos = transform.InverseTransformPoint(_target);

            var angleRL = Vector3.Dot(localPos.normalized, Vector3.up);
            var angleUD = Vector3.Dot(localPos.normalized, Vector3.right);

            // A target mostly to the side puts the arrow on the right edge (rotated -180) or the
            // left edge (0), sliding along it with the target's y and clamped to the edge.
            if (angleRL < _dotRL && angleRL > -_dotRL)
            {
                if (angleUD > _dotUD || angleUD < -_dotUD)
                {
                    if (localPos.x > 0)
                    {
                        _currentPosition = new Vector3(_xOffsetMax, Mathf.Clamp(localPos.y, _yOffsetMin, _yOffsetMax), 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, -180);
                    }
                    else
                    {
                        _currentPosition = new Vector3(_xOffsetMin, Mathf.Clamp(localPos.y, _yOffsetMin, _yOffsetMax), 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, 0);
                    }
                }
            }

            // A target mostly above or below puts the arrow on the top edge (-90) or the bottom
            // edge (90), following the target's x. On an exact diagonal neither branch runs, and
            // the last position is kept.
            if (angleRL > _dotRL || angleRL < -_dotRL)
            {
                if (angleUD < _dotUD && angleUD > -_dotUD)
                {
                    if (localPos.y > 0)
                    {
                        _currentPosition = new Vector3(Mathf.Clamp(localPos.x, _xOffsetMin, _xOffsetMax), _yOffsetMax, 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, -90);
                    }
                    else
                    {
                        _currentPosition = new Vector3(Mathf.Clamp(localPos.x, _xOffsetMin, _xOffsetMax), _yOffsetMin, 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, 90);
                    }
                }
            }

            _arrow.localPosition = _currentPosition;
        }

        private void Update()
        {
            Tick();
        }

        /// <summary>
        /// Hides the window five seconds after Active or after the last AddLifeTime; a subclass can
        /// override this to turn the timeout off.
        /// </summary>
        protected virtual void Tick()
        {
            if (!_active)
            {
                return;
            }

            if (Time.time - _activeTime > 5f)
            {
                Hide();
            }
        }

        /// <summary>
        /// The object is deactivated, so Update and the timeout stop until Active runs again.
        /// </summary>
        public virtual void Hide()
        {
            _active = false;
            _canvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Restarts the five-second timer; the link component calls it when a link in the window is
        /// tapped.
        /// </summary>
        public void AddLifeTime()
        {
            _activeTime = Time.time;
        }
    }
}
