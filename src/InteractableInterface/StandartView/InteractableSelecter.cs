/*
 * Screen-space pointer that follows a chosen object and turns toward the screen centre. Select
 * stores the object before activating, so OnEnable can bring the pointer to the front and start
 * the coroutine. FixedUpdate keeps the pointer on the object. Deselect sets alpha to 0, so on the
 * next show the pointer stays invisible until the coroutine has set its direction.
 */
using System.Collections;
using UnityEngine;

namespace InteractableInterface.StandartView {
    public partial class InteractableSelecter : MonoBehaviour {
        private static readonly int _xHash    = Animator.StringToHash("X");
        private static readonly int _yHash    = Animator.StringToHash("Y");
        private static readonly int _leftHash = Animator.StringToHash("Left");

        [SerializeField] private CanvasGroup _canvas;
        [SerializeField] private GameObject _left;
        [SerializeField] private GameObject _right;
        [SerializeField] private Animator _animator;

        private Vector3 _centerVect;
        private float _center;
        private Vector3 _clampedVect;
        private Transform _objectTransform;

        private void Start() {
           
            // Treats positions as screen pixels; on a 1920x1080 screen the centre is (960, 540).
            _centerVect = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            _center     = _centerVect.x;
        }

        public void Select(Transform objectTransform)
        {
            _objectTransform = objectTransform;
            AnchorToObject(objectTransform);
            gameObject.SetActive( true);
        }

        public void Deselect() {
            gameObject.SetActive( false);
            _canvas.alpha = 0f;
        }

        void AnchorToObject(Transform objectTransform) { // Приведение в норму системы координат
            transform.position = objectTransform.position;
        }

        IEnumerator CalculateCursorPoint() {
            // Waits one frame before reading the object's position.
            yield return 0;

            if (_objectTransform == null) 
                yield break;
            
            // True when the object is right of the screen centre, and in that case the left
            // graphic is shown.
            var result = ScreenLeftOrRight(_objectTransform.position);

            if (result) {
                _left.SetActive(true);
                _right.SetActive(false);
            }
            else {
                _left.SetActive(false);
                _right.SetActive(true);
            }
            
            _animator.SetBool(_leftHash, result);

            // Direction from the object to the centre. An object at (1460, 540) gives (-1, 0), so
            // X is -1 and Y is 0.
            _clampedVect = (_centerVect - _objectTransform.position).normalized;

            _animator.SetFloat(_xHash, _clampedVect.x);
            _animator.SetFloat(_yHash, _clampedVect.y);

            // Alpha goes to 1 only one frame after the animator values are set.
            yield return 0;
            
            _canvas.alpha = 1f;
        }

        bool ScreenLeftOrRight( Vector3 point ) {
            return _center < point.x;
        }

        private void OnEnable() {
            if (_objectTransform == null) 
                return;
            
            transform.SetAsLastSibling();
            StartCoroutine(CalculateCursorPoint());
        }

        private void FixedUpdate() {
            if (_objectTransform == null) 
                return;

            if (transform.position != _objectTransform.position) {
                transform.position = _objectTransform.position;
            }
            
        }
    }
}
