/*
 * Animates a tutorial finger that circles a joystick. While moving, the stick circles its starting
 * point at _radius, and the finger circles alongside it, offset by _localFigerDown. Touching the
 * joystick stops the circling, and from then on the finger follows the stick's position. Enabling
 * the object starts the circling again.
 */
using UnityEngine;

public partial class TutorMoveFingerRotate : MonoBehaviour
{
    [SerializeField] private Transform _stick;
    [SerializeField] private Survival.Widgets.UI.Controll.UIJoystick _uiStick;
    [SerializeField] private Vector3 _localFigerDown;
    [SerializeField] private float _radius;
    [SerializeField] private float _speed;

    private Vector3 _localCenterFinger;
    private Vector3 _localCenterStick;
    private Vector3 _vectTemp;
    private float _degree;
    private bool _move;

    private void Start()
    {
        _localCenterFinger = transform.localPosition;
        _localCenterStick = _stick.localPosition;
        _degree = 0;
    }

    private void Update()
    {
        if (_move)
        {
            // Cos and Sin treat _degree as radians, and decreasing it turns the circle clockwise.
            _vectTemp.x = Mathf.Cos(_degree);
            _vectTemp.y = Mathf.Sin(_degree);
            transform.localPosition = _localCenterFinger + _localFigerDown + _vectTemp * _radius;
            _stick.localPosition = _localCenterStick + _vectTemp * _radius;
            _degree -= _speed * Time.deltaTime;
        }
        else transform.position = _stick.position;
    }

    private void OnTouch()
    {
        _move = false;
    }

    private void OnEnable()
    {
        _move = true;
        _uiStick.OnTouch += OnTouch;
    }

    private void OnDisable()
    {
        _uiStick.OnTouch -= OnTouch;
    }
}
