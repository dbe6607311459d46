/*
 * Vertical variant of the edge pointer. A pointer-down shows the description when it is hidden and
 * disposes it when it is visible. Draw slides the target along the left or right edge of the
 * padded rectangle toward a centre point, using geometry that Calculate must prepare first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = System.Diagnostics.Debug;

namespace InteractableDescription.Views {
    public class QuestObjectDescription : Test.BaseObjectDescription, IPointerDownHandler {

        public QuestObjectDescription() {
           
            
        }

        public override Enums.ObjectDescriptionType Type => Enums.ObjectDescriptionType.Quest;
        public override string Name => _name;

        public void SetName(string name) {
            _name = name;
        }

        
        public void OnPointerDown( PointerEventData eventData ) {
            if (!IsVisible)
                Show();
            else Dispose();
        }

        protected override void Calculate() {
            
            var halfX = _target.rect.size.x / 2;
            var halfY = _target.rect.size.y / 2;

            var vectMin = new Vector2(-halfX, -halfY);
            var vectMax = new Vector2(halfX, halfY);

            // Sine of the half-diagonal angle. A 100x200 target gives halfY divided by the
            // diagonal, about 0.894.
            _dotRL = Vector3.Dot(vectMax.normalized, Vector3.up);

            _dotUD = Vector3.Dot(vectMax.normalized, Vector3.right);

            _dotRLFull = _dotRL * 2;
            _dotUDFull = _dotUD * 2;
            _vectMin   = new Vector3(vectMin.x - _gapX, vectMin.y - _gapY, 0);
            _vectMax   = new Vector3(vectMax.x + _gapX, vectMax.y + _gapY, 0);

            var factor = _arrowGap * 2; // Немного не понял зачем, но так у них
            // Full padded height, so adding it to a bottom corner reaches the top corner.
            _vector3Up   = new Vector3(0,       _vectMax.y * 2, 0);
            _vector3Left = new Vector3(_vectMax.x * 2, 0      , 0);

            _rightDown = new Vector3(vectMax.x + _gapX, vectMin.y - _gapY);
            _leftUp    = new Vector3(vectMin.x - _gapX, vectMax.y + _gapY);
            _leftDown  = new Vector3(vectMin.x - _gapX, vectMin.y - _gapY);
            
            Draw();
            _onScaled.Invoke();
        }

        protected override void Draw() {

            var orinVect = _centerVect - transform.position;
            var dot      = Vector3.Dot(orinVect.normalized, Vector3.up);

            // Uses the right edge when the centre point lies to the right of this object,
            // otherwise the left edge.
            _currentSide = orinVect.x > 0 ? _rightDown : _leftDown;

            // Maps the vertical part of the direction onto 0..1 from bottom to top. Dot 0 gives
            // 0.5, which puts y at 0, the middle of the edge.
            var lerp = (dot + _dotRL) / _dotRLFull;

            _currentPosition   = _currentSide + _vector3Up * lerp;

            // Keeps the pointer _offsetY away from the top and bottom corners, which also catches
            // lerp values outside 0..1.
            _currentPosition.y = Mathf.Clamp(_currentPosition.y, _vectMin.y + _offsetY, _vectMax.y - _offsetY);

            _target.position = _rectTransform.TransformPoint(_currentPosition);
        }
    }
}
