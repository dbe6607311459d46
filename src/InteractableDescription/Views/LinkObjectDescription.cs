/*
 * Places a pointer on the top or bottom edge of its target rectangle, slid sideways toward a
 * centre point, and ties a name to a description panel. Show records the name and description and
 * fires the click signal, and Dispose hides the stored description. Calculate sets up the edge
 * geometry and must run before Draw, which reads those fields to move the pointer.
 */
using UnityEngine;

namespace InteractableDescription.Views {
    public partial class LinkObjectDescription : Test.BaseObjectDescription {
        private BaseDescription _description;

        public LinkObjectDescription() {
        }
        
        public override Enums.ObjectDescriptionType Type => Enums.ObjectDescriptionType.Link;
        public override string Name => _name;

        private void Awake() {
            // Moves under the first Canvas found, keeping local values rather than the world
            // position.
            transform.SetParent(Object.FindObjectOfType<Canvas>().transform, false);
        }

        public void Show( string name, BaseDescription description)
        {
            _name = name;
            _description = description;
           
            _onClick.Fire(this);
        }
        
        protected override void Calculate() {
            var halfX = _target.rect.size.x / 2;
            var halfY = _target.rect.size.y / 2;

            var vectMin = new Vector2(-halfX, -halfY);
            var vectMax = new Vector2(halfX, halfY);

            _dotUD = Vector3.Dot(vectMax.normalized, Vector3.right);
            
            _dotUDFull = _dotUD * 2;
            _vectMin   = new Vector3(vectMin.x - _gapX, vectMin.y - _gapY, 0);
            _vectMax   = new Vector3(vectMax.x + _gapX, vectMax.y + _gapY, 0);

            var factor = _arrowGap * 2; // Немного не понял зачем, но так у них
            _vector3Left = new Vector3(_vectMax.x * 2, 0, 0);
            
          
            _leftUp    = new Vector3(vectMin.x - _gapX, vectMax.y + _gapY);
            _leftDown  = new Vector3(vectMin.x - _gapX, vectMin.y - _gapY);
            
            Draw();
            _onScaled.Invoke();
        }

        protected override void Draw() {

            var orinVect = _centerVect - transform.position;
            var dot      = Vector3.Dot(orinVect.normalized, Vector3.right);
            

            _currentSide = orinVect.y > 0 ? _leftUp : _leftDown;


            // Maps the horizontal part of the direction onto 0..1 across the chosen edge. For a
            // 200x100 target _dotUD is about 0.894, so dot 0 gives 0.5, the middle of the edge,
            // and dot 1 gives about 1.06, which falls past the corner and is clamped below.
            var lerp = (dot + _dotUD) / _dotUDFull;
            _currentPosition   = _currentSide + _vector3Left * lerp;

            _currentPosition.x = Mathf.Clamp(_currentPosition.x, _vectMin.x + _offsetX, _vectMax.x - _offsetX);

            _target.position = _rectTransform.TransformPoint(_currentPosition);
        }

        /// <summary>
        /// Hides the description stored by Show, so Show is expected to have run first.
        /// </summary>
        public override void Dispose()
        {
           _description.Hide();
        }
    }
}
