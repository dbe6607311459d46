/*
 * Moves the sun and sets the scene lighting from the world time. Each frame, the time observer's
 * value becomes a fraction of the day counted from sunrise. The light curve and gradients are
 * evaluated at that fraction for intensity, colour, fog, ambient light and atmosphere. The sun
 * then rotates toward the matching angle, and Day or Night is published through the "Day"
 * observable, with Night past 0.6. Start registers that observable, reads the settings and calls
 * HardSetTime, which applies the same state at once so the scene opens in the right light.
 */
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
        private float _targetAngle;
        private Vector3 _eulerAngles;

        private DayState _day{ get=>_observableDay.Value;set=>_observableDay.SetValue(value); }

        private void Awake()
        {
            _light = GetComponent<Light>();
        }

        private void Start()
        {
            // NightLight looks up this observable by its name, "Day".
            _observerManager.RegisterObservable(ref _observableDay);
            
            _currentTime = _observerManager.GetObserver<float>("WorldTime");
            _gameTime = new GameTime(_currentTime.Value);
            // Sunrise as a fraction of 24 hours: 6:30 gives 0.2708.
            _sunrise = (_sunriseHour + _sunriseMinutes / 60f) / 24;

            // Degrees the sun turns per game minute: a day of 1440 minutes gives 0.25.
            _sunLerp = 360f / _worldTime.MinutesInDay;
            _eulerAngles = transform.eulerAngles;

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

            _targetAngle = 360 * _state;
            // Each frame the sun turns at most degrees-per-minute times minutes-per-second times
            // frame time, so it eases toward the clock instead of jumping. MoveTowardsAngle
            // handles the wrap at 360.
            _eulerAngles.x = Mathf.MoveTowardsAngle(_eulerAngles.x, _targetAngle, _sunLerp * _worldTime.TimeSpeed * Time.deltaTime);
            transform.eulerAngles = _eulerAngles;
            
            // The day state is assigned only when it changes, not every frame.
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

            // Sets the angle directly instead of easing toward it.
            _eulerAngles.x = 360 * _state;
            transform.eulerAngles = _eulerAngles;
            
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
            float dayPart;
            // Without a time observer, the day fraction is taken as 0.
            if (_currentTime == null)
            {
                dayPart = 0;
            }
            else
            {
                _gameTime = new GameTime(_currentTime.Value);
                dayPart = _gameTime.TotalMinutesInThisDay / (float) _worldTime.MinutesInDay;
            }

            // Fraction of the day since sunrise, wrapped into the range 0 to 1. With sunrise at
            // 0.25, a fraction of 0.5 gives 0.25, and 0.1 gives 0.85.
            _state = dayPart > _sunrise ? _state = dayPart - _sunrise : _state = 1 + dayPart - _sunrise;
        }
    }
}
