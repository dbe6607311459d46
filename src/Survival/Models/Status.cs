/*
 * Tracks one timed survival value that starts at its maximum and drops by a fixed step every Delay
 * seconds of game time. Once it reaches zero, it reports damage through a single callback every
 * DelayDamage seconds. Pausing freezes both timers, and the alert thresholds and the gradient map
 * the value to UI state.
 */
using System;
using UnityEngine;

namespace Survival.Models
{
    [Serializable]
    public class Status
    {
        [Serializable]
        public class Settings
        {
            public string Uid;
            public int Maximum;
            public int Decreasing;
            public float Delay;
            public float Period;
            public int Damage;
            public float DelayDamage;
            public Gradient Gradient;
            public int[] Alerts;
        }
  
        public int Value { get; private set; }

        public float Period => _settings.Period;
        public int Maximum => _settings.Maximum;

        private float _pauseTime;

        public int CurrentAlertStep;
        public float Timer;

        private float _nextTimeDecreasing;
        private float _nextTimeDamage;

        private readonly Settings _settings;

        private Action<string, int> _onDamage;
        
        /// <summary>
        /// Replaces any earlier callback, so only one listener is kept.
        /// </summary>
        public void Listen(Action<string, int> onDamage)
        {
            _onDamage = onDamage;
        }
        public void Unlisten()
        {
            _onDamage = null;
        }

        public Status(Settings settings)
        {
            _settings = settings;

            // The first drop is due Delay seconds after game time zero. The damage timer starts at
            // zero, so damage is due on the first tick at zero value.
            _nextTimeDecreasing = _settings.Delay;
            Value = settings.Maximum;
        }

        public void Update()
        {
            // A nonzero pause time means the status is paused, and OnPause(false) resets it.
            if (_pauseTime != 0)
            {
                return;
            }

            if (Value > 0)
            {
                if (_nextTimeDecreasing < Time.time)
                {
                    Decrease(_settings.Decreasing);
                    _nextTimeDecreasing = Time.time + _settings.Delay;
                }
            }
            else
            {
                Value = 0;

                if (_nextTimeDamage < Time.time)
                {
                    _onDamage?.Invoke(Uid, _settings.Damage);
                    
                    _nextTimeDamage = Time.time + _settings.DelayDamage;
                }
            }
        }

        public void OnPause(bool onPause)
        {
            if (onPause)
            {
                _pauseTime = Time.time;
            }
            else
            {
                if (Value > 0)
                {
                    // Shifts the active timer by the paused span. Example: paused at 50 and
                    // resumed at 80, a drop due at 55 moves to 85.
                    _nextTimeDecreasing += Time.time - _pauseTime;
                }
                else
                {
                    _nextTimeDamage += Time.time - _pauseTime;
                }
                _pauseTime = 0;
            }
        }
        
        /// <summary>
        /// Sets the value without clamping, unlike Apply.
        /// </summary>
        public void SetValue(int value)
        {
            Value = value;
        }
        public void Increase(int amount)
        {
            if(amount > 0)
                Apply(amount);
        }
        
        /// <summary>
        /// Clamps the result to the range 0 to Maximum. Increase and Decrease ignore non-positive
        /// amounts.
        /// </summary>
        public void Apply(int amount)
        {
            Value = Mathf.Clamp(Value + amount, 0, _settings.Maximum);
        }

        /// <summary>
        /// Picks the first alert index whose threshold is below Value, and leaves the step
        /// unchanged if none is. Example: alerts 75, 50 and 25 with a value of 60 give step 1.
        /// </summary>
        private void SetCurrentAlertStep()
        {
            for (var i = 0; i < _settings.Alerts.Length; i++)
            {
                if (_settings.Alerts[i] < Value)
                {
                    CurrentAlertStep = i;
                    break;
                }
            }
        }

        public void Decrease(int amount)
        {
            if(amount > 0)
                Apply(-amount);
        }

        public float Normalized()
        {
            return Value/(float)_settings.Maximum;
        }

        public int MaxAlertStep()
        {
            return _settings.Alerts.Length - 1;
        }

        public string Uid => _settings.Uid;

        public Color CurrentColor()
        {
            return _settings.Gradient.Evaluate(Normalized());
        }

        /// <summary>
        /// Thresholds are read as percentages, so 50 becomes 0.5.
        /// </summary>
        public float CurrentAlertNormilized()
        {
            return _settings.Alerts[CurrentAlertStep]/100f;
        }
    }
}
