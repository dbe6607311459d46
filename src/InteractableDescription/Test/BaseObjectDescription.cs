/*
 * Places a description window beside a UI object, on the side that faces the screen center, and
 * keeps it inside the screen. Start caches this object's half-size, gaps, margins, the screen
 * center and the scale against a reference screen. Init stores the window and a callback, then
 * defers Calculate to the end of the frame. Calculate measures the window and builds a box around
 * this object; Draw picks a side and a point on it, converts that point to world space, clamps it
 * to the screen and moves the window there, and then the callback runs. Show, Dispose and
 * OnDisable update IsVisible and fire the click or hide signal.
 */
using System;
using System.Collections;
using InteractableDescription.Signals;
using UnityEngine;
using Zenject;

namespace InteractableDescription.Test
{
    public abstract partial class BaseObjectDescription : MonoBehaviour
    {
        /// <summary>The reference screen the gaps and offsets are measured on.</summary>
        private static readonly Vector3 _mainScreen;

        /// <summary>
        /// Fired with this object by Show; the hide signal below is fired by Dispose and by
        /// OnDisable.
        /// </summary>
        [Inject] protected DescriptionClick _onClick;
        [Inject] protected DescriptionHide _onHide;

        /// <summary>The gap between this object and the description's arrow.</summary>
        [SerializeField] protected float _arrowGap;
        /// <summary>The margin kept between the description and this object's edges.</summary>
        [SerializeField] protected float _offset;

        /// <summary>What the object is: the key its manager describes it by.</summary>
        [SerializeField] protected string _name;
        /// <summary>
        /// Callback from Init, invoked after each placement done by Calculate.
        /// </summary>
        protected Action _onScaled;
        protected RectTransform _rectTransform;
        /// <summary>
        /// The description window being moved. Init casts the passed Transform, so it must be a
        /// RectTransform.
        /// </summary>
        protected RectTransform _target;

        /// <summary>
        /// Half of this object's width and height. The gap fields add the arrow gap to these, the
        /// offset fields add the margin, and all are set in Start.
        /// </summary>
        protected float _windowWidth;
        protected float _windowHeight;
        protected float _gapX;
        protected float _gapY;
        protected float _offsetX;
        protected float _offsetY;
        /// <summary>
        /// The window's half-size in its own units, and the same half-size scaled by the screen
        /// ratio for the screen clamp.
        /// </summary>
        protected float _targetWindowWidth;
        protected float _targetWindowHeight;
        protected float _targetCorrectWindowWidth;
        protected float _targetCorrectWindowHeight;
        /// <summary>
        /// The y and x parts of the window's unit half-diagonal, used as thresholds for choosing a
        /// side; the Full values are the doubled spans used for interpolation.
        /// </summary>
        protected float _dotRL;
        protected float _dotUD;
        protected float _dotRLFull;
        protected float _dotUDFull;

        /// <summary>
        /// Screen center and screen ratio, then corners and spans of the box around this object in
        /// its local space, and the side and point chosen last.
        /// </summary>
        protected Vector3 _centerVect;
        protected Vector3 _deltaScreen;
        protected Vector3 _vectMin;
        protected Vector3 _vectMax;
        protected Vector3 _vector3Up;
        protected Vector3 _vector3Left;
        protected Vector3 _rightDown;
        protected Vector3 _leftUp;
        protected Vector3 _leftDown;
        protected Vector3 _currentSide;
        protected Vector3 _currentPosition;

        public abstract Enums.ObjectDescriptionType Type { get; }
        public abstract string Name { get; }

        public bool IsVisible { get; private set; }

        private void Start()
        {
            _rectTransform = (RectTransform) transform;

            _windowHeight = _rectTransform.rect.size.y / 2;
            _windowWidth = _rectTransform.rect.size.x / 2;

            _gapX = _arrowGap + _windowWidth;
            _gapY = _arrowGap + _windowHeight;

            _offsetX = _offset + _windowWidth;
            _offsetY = _offset + _windowHeight;

            var size = new Vector3(Screen.width, Screen.height);
            _centerVect = size / 2;

            // Example: a 2160 by 1440 screen gives a ratio of 2 on both axes against the
            // reference.
            _deltaScreen.x = size.x / _mainScreen.x;
            _deltaScreen.y = size.y / _mainScreen.y;

            Debug.LogWarning($"[BaseObjectDescription] Center: {_centerVect}");
        }

        public void Init(Transform target, Action onScaled)
        {
            _onScaled = onScaled;

            _target = (RectTransform) target;

            StartCoroutine(WaitFrame());
        }

        private IEnumerator WaitFrame()
        {
            // Calculate and Draw read values that Start fills in, so Start must have run before
            // this deferred call.
            yield return new WaitForEndOfFrame();
            
            Calculate();
        }

        protected virtual void Calculate()
        {
            _targetWindowWidth = _target.rect.size.x / 2;
            _targetWindowHeight = _target.rect.size.y / 2;

            // Example: a window 300 units wide has a half-width of 150; with a ratio of 2 this
            // becomes 300 pixels for the screen clamp.
            _targetCorrectWindowWidth = _targetWindowWidth * _deltaScreen.x;
            _targetCorrectWindowHeight = _targetWindowHeight * _deltaScreen.y;

            Debug.LogWarning($"[BaseObjectDescription] Rect size: {_target.rect.size}");

            var leftDown = new Vector2(-_targetWindowWidth, -_targetWindowHeight);
            var rightUp = new Vector2(_targetWindowWidth, _targetWindowHeight);

            // For a 400 by 300 window the unit half-diagonal is (0.8, 0.6), so _dotRL is 0.6 and
            // _dotUD is 0.8. Draw compares a direction's y part with 0.6 and its x part with 0.8.
            _dotRL = Vector3.Dot(rightUp.normalized, Vector3.up);
            _dotUD = Vector3.Dot(rightUp.normalized, Vector3.right);
            
            _dotRLFull = _dotRL * 2;
            _dotUDFull = _dotUD * 2;

            // Each side of the box lies at the window's half-size plus this object's half-size
            // plus the arrow gap, so the window's edge clears the object by the arrow gap. The
            // corner vectors mark where a side's sweep starts, and the two span vectors cover the
            // box's full height and width.
            _vectMin = new Vector3(leftDown.x - _gapX, leftDown.y - _gapY);
            _vectMax = new Vector3(rightUp.x + _gapX, rightUp.y + _gapY);

            _vector3Up = new Vector3(0, _vectMax.y * 2);
            _vector3Left = new Vector3(_vectMax.x * 2, 0);

            _rightDown = new Vector3(rightUp.x + _gapX, leftDown.y - _gapY);
            _leftUp = new Vector3(leftDown.x - _gapX, rightUp.y + _gapY);
            _leftDown = new Vector3(leftDown.x - _gapX, leftDown.y - _gapY);

            Draw();
            
            _onScaled.Invoke();
        }

        protected virtual void Draw()
        {
            // Direction from this object toward the screen center; the window goes on the side of
            // the box that faces it.
            var difffVect = _centerVect - transform.position;

            var angleRL = Vector3.Dot(difffVect.normalized, Vector3.up);
            var angleUD = Vector3.Dot(difffVect.normalized, Vector3.right);

            // A mostly horizontal direction puts the window on the right or left side, sliding
            // from bottom to top as the y part rises. With _dotRL 0.6, a y part of 0 gives delta
            // 0.5, the middle height, and a y part near 0.6 nears the top corner before the clamp
            // pulls it in by _offsetY.
            if (angleRL < _dotRL && angleRL > -_dotRL)
            {
                if (angleUD > _dotUD || angleUD < -_dotUD)
                {
                    _currentSide = difffVect.x > 0 ? _rightDown : _leftDown;

                    var delta = (angleRL + _dotRL) / _dotRLFull;
                    _currentPosition = _currentSide + _vector3Up * delta;

                    _currentPosition.y = Mathf.Clamp(_currentPosition.y, _vectMin.y + _offsetY, _vectMax.y - _offsetY);
                }
            }

            // A mostly vertical direction puts the window on the top or bottom side, swept from
            // left to right by the x part. A direction exactly on a diagonal matches neither
            // branch, and the previous point is reused.
            if (angleRL > _dotRL || angleRL < -_dotRL)
            {
                if (angleUD < _dotUD && angleUD > -_dotUD)
                {
                    _currentSide = difffVect.y > 0 ? _leftUp : _leftDown;

                    var delta = (angleUD + _dotUD) / _dotUDFull;
                    _currentPosition = _currentSide + _vector3Left * delta;
                    _currentPosition.x = Mathf.Clamp(_currentPosition.x, _vectMin.x + _offsetX, _vectMax.x - _offsetX);
                }
            }

            // The point was built in this object's local space; TransformPoint turns it into a
            // world position before the screen clamp.
            _currentPosition = _rectTransform.TransformPoint(_currentPosition);
            
            Debug.LogWarning($"[BaseObjectDescription] Position: {_currentPosition}");

            _target.position = CorrectOnScreen(_currentPosition, _rectTransform.position);
            
            Debug.LogWarning($"[BaseObjectDescription] Correct position: {_target.position}");

            IsVisible = true;
        }

        /// <summary>
        /// Compares the position with Screen sizes, so it treats world positions as screen pixels.
        /// On each axis it checks only the half of the screen the center lies in, and it keeps the
        /// window's scaled half-size inside that half. Example: on a 1080-high screen with a scaled
        /// half-height of 200, a y of 1000 becomes 880 and a y of 150 becomes 200.
        /// </summary>
        private Vector3 CorrectOnScreen(Vector3 currentPosition, Vector3 targetPosition)
        {
            var pos = currentPosition;

            if (pos.y > _centerVect.y)
            {
                var newPosY = Screen.height - _targetCorrectWindowHeight;

                if (pos.y > newPosY)
                {
                    pos.y = newPosY;
                }
            }
            else if (pos.y < _targetCorrectWindowHeight)
            {
                pos.y = _targetCorrectWindowHeight;
                
                Debug.LogWarning($"[BaseObjectDescription] Move Y: {pos.y}");
            }

            if (pos.x > _centerVect.x)
            {
                var newPosX = Screen.width - _targetCorrectWindowWidth;

                if (pos.x > newPosX)
                {
                    pos.x = newPosX;
                }
            }
            else if (pos.x < _targetCorrectWindowWidth)
            {
                pos.x = _targetCorrectWindowWidth;
                
                Debug.LogWarning($"[BaseObjectDescription] Move Y: {pos.x}");

            }

            return pos;
        }

        /// <summary>
        /// Show and Dispose both update IsVisible and fire a signal carrying this object; OnHide
        /// only clears the flag and fires nothing.
        /// </summary>
        public virtual void Show()
        {
            IsVisible = true;
            _onClick.Fire(this);
        }

        public virtual void Dispose()
        {
            IsVisible = false;
            _onHide.Fire(this);
        }

        public virtual void OnHide()
        {
            IsVisible = false;
        }

        /// <summary>
        /// Deactivating the object also fires the hide signal, so a hide by deactivation is
        /// announced the same way Dispose announces one.
        /// </summary>
        private void OnDisable()
        {
            IsVisible = false;
            _onHide.Fire(this);
        }

        /// <summary>
        /// Sets the 1080 by 720 reference size that Start divides the real screen size by.
        /// </summary>
        static BaseObjectDescription()
        {
            _mainScreen = new Vector3(1080f, 720f);
        }
    }
}
