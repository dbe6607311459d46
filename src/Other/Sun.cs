using Observer;
using Observer.Interfaces;
using Observer.Models;
using Other.Enums;
using Other.ScriptableObject;
using Other.Structures;
using UnityEngine;
using Zenject;

namespace Other
{
    [RequireComponent(typeof(Light))]
    public partial class Sun : MonoBehaviour
    {
        [Inject] private ObserverManager _observerManager;
        [Inject] private WorldTime _worldTime;

        [SerializeField] private Light _light2;
        [SerializeField] private int _sunriseHour = 6;
        [SerializeField] private int _sunriseMinutes;
        [SerializeField] private AnimationCurve _sunLight = new AnimationCurve(
            new Keyframe(0f, 0.3f), new Keyframe(0.25f, 1f), new Keyframe(0.55f, 0.3f), new Keyframe(0.65f, 0f));
        [SerializeField] private Gradient _gradientSun;
        [SerializeField] private Gradient _gradientFog;
        [SerializeField] private Gradient _gradientAmbient;
        [SerializeField] private AnimationCurve _atmosphereThickness;

        private Light _light;
        private Observable<DayState> _observableDay = new Observable<DayState>("Day");
        private IObserver<float> _currentTime;
        private GameTime _gameTime;
        private float _sunrise;
        private float _sunLerp;
        private float _state;
        private float _x;
        private Vector3 _vector3;

        private DayState _day{ get=>_observableDay.Value;set=>_observableDay.SetValue(value); }

        private void Awake()
        {
            _light = GetComponent<Light>();
        }

        private void Start()
        {
            _observerManager.RegisterObservable(ref _observableDay);
            
            _currentTime = _observerManager.GetObserver<float>("WorldTime");
            _gameTime = new GameTime(_currentTime.Value);
            _sunrise = (_sunriseHour + _sunriseMinutes / 60f) / 24;

            _sunLerp = 360f / _worldTime.MinutesInDay;
            _vector3 = transform.eulerAngles;

            HardSetTime();
        }

        private void Update()
        {
            CalculateState();

            _light.intensity = _sunLight.Evaluate(_state);
            _light2.intensity = _sunLight.Evaluate(_state);
            _light.color = _gradientSun.Evaluate(_state);
            RenderSettings.fogColor = _gradientFog.Evaluate(_state);
            RenderSettings.ambientSkyColor = _gradientAmbient.Evaluate(_state);
            RenderSettings.skybox.SetFloat("_AtmosphereThickness", _atmosphereThickness.Evaluate(_state));

            _x = 360 * _state;
            _vector3.x = Mathf.MoveTowardsAngle(_vector3.x, _x, _sunLerp * _worldTime.TimeSpeed * Time.deltaTime);
            transform.eulerAngles = _vector3;
            
            if(_state > 0.6){
                if (_day!= DayState.Night)
                {
                    _day = DayState.Night;
                }
            }
            else if(_day!= DayState.Day)
            {
                _day = DayState.Day;
            }
        }
        
        private void HardSetTime()
        {
            CalculateState();
            _light.intensity = _sunLight.Evaluate(_state);
            _light2.intensity = _sunLight.Evaluate(_state);
            _light.color = _gradientSun.Evaluate(_state);
            RenderSettings.fogColor = _gradientFog.Evaluate(_state);
            RenderSettings.ambientSkyColor = _gradientAmbient.Evaluate(_state);
            RenderSettings.skybox.SetFloat("_AtmosphereThickness", _atmosphereThickness.Evaluate(_state));

            _vector3.x = 360 * _state;
            transform.eulerAngles = _vector3;
            
            if(_state > 0.6){
                _day = DayState.Night;
            }
            else
            {
                _day = DayState.Day;
            }

        }
        private void CalculateState()
        {
            float i;
            if (_currentTime == null)
            {
                i = 0;
            }
            else
            {
                _gameTime = new GameTime(_currentTime.Value);
                i = _gameTime.TotalMinutesInThisDay / (float) _worldTime.MinutesInDay;
            }

            _state = i > _sunrise ? _state = i - _sunrise : _state = 1 + i - _sunrise;
        }
    }
}
