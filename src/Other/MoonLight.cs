/*
 * Fades the light when the day state changes instead of switching it. On Day it starts at
 * _maxLight and drains to zero; on Night it starts at zero and climbs to _maxLight. Both fades
 * move 0.05 intensity per second.
 */
using Other.Enums;
using UnityEngine;

namespace Other
{
    public partial class MoonLight : NightLight
    {
        [SerializeField] private float _maxLight = 0.5f;
        private Light _light;
        /// <summary>
        /// A value of -1 means no fade is running, and Update does nothing while it holds that
        /// value.
        /// </summary>
        private float _lightIntensity;
        private DayState _stateUp;

        public MoonLight()
        {
            _lightIntensity = -1;
        }

        protected override void IsDayOnUpdate(DayState state)
        {
            // Keeps the object active in both states, unlike the base class, which hides it by
            // day.
            gameObject.SetActive(true);

            if (_light == null)
                _light = GetComponent<Light>();

            if (_light == null)
                return;

            _stateUp = state;
            _lightIntensity = state == DayState.Day ? _maxLight : 0;
        }

        private void Update()
        {
            if (_lightIntensity == -1 || _light == null) return;
            
            _light.intensity = _lightIntensity;
            if (_stateUp == DayState.Day)
            {
                // With the default _maxLight of 0.5, fading out takes 10 seconds.
                _lightIntensity -= 0.05f * Time.deltaTime;
                if (_lightIntensity <= 0)
                {
                    _lightIntensity = -1;
                    _light.intensity = 0;
                }
            }
            else
            {
                _lightIntensity += 0.05f * Time.deltaTime;
                if (_lightIntensity >= _maxLight)
                {
                    _lightIntensity = -1;
                }
            }
        }
    }
}
