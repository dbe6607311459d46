using System;
using Acme.Cloud.DataService.Interfaces;
using Acme.Joys;
using Acme.Localization.Controllers;
using Setting.ScriptableObject;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Setting.Models
{
    /// <summary>
    /// The player's settings of the pause window: volume, look sensitivity, vibration, graphics (the cell shader)
    /// and language. Changes apply at once (volume to the scene's mixer, sensitivity to the player's controls,
    /// graphics to the materials);
    /// Save keeps them in the data service (the language is kept by the localization as soon as it changes).
    /// Bound once a scene; each scene's instance reads what was kept.
    /// </summary>
    public class GameSettings : IInitializable
    {
        public const string SaveKey = "Settings.Game";
        public const float MinSensitivity = 0.5f;
        public const float MaxSensitivity = 1.5f;

        private readonly IDataService _dataService;
        private readonly LocalizationManager _localization;
        private readonly GraphicsSetting _graphics;
        private readonly JoysPlayerSettings _joys;
        private readonly AudioMixer _mixer;
        private readonly Values _values;

        public GameSettings(IDataService dataService, LocalizationManager localization,
            [Inject(Optional = true)] GraphicsSetting graphics, [Inject(Optional = true)] JoysPlayerSettings joys,
            [Inject(Optional = true)] AudioMixer mixer)
        {
            _dataService = dataService;
            _localization = localization;
            _graphics = graphics;
            _joys = joys;
            _mixer = mixer;
            _values = _dataService.GetObject<Values>(SaveKey) ?? new Values();
            _values.Volume = Mathf.Clamp01(_values.Volume);
            _values.Sensitivity = Mathf.Clamp(_values.Sensitivity, MinSensitivity, MaxSensitivity);
        }

        /// <summary>From 0 (mute) to 1; the mixer's "Volume" in decibels (-80 mute, 0 full).</summary>
        public float Volume
        {
            get => _values.Volume;
            set
            {
                _values.Volume = Mathf.Clamp01(value);
                if (_mixer != null) _mixer.SetFloat("Volume", Mathf.Log10(Mathf.Max(_values.Volume, 0.0001f)) * 20f);
            }
        }

        /// <summary>How fast looking turns the camera, from 0.5 to 1.5 (1 by default).</summary>
        public float Sensitivity
        {
            get => _values.Sensitivity;
            set
            {
                _values.Sensitivity = Mathf.Clamp(value, MinSensitivity, MaxSensitivity);
                if (_joys != null) _joys.Joys.Sensitivity = _values.Sensitivity;
            }
        }

        public bool Vibration => _values.Vibration;

        /// <summary>True: the cell shader with outlines; false: the plain one.</summary>
        public bool Graphics => _values.Graphics;

        public string Language => _localization.Language;

        /// <summary>Applies the kept settings: volume, sensitivity and graphics.</summary>
        public void Initialize()
        {
            Volume = _values.Volume;
            Sensitivity = _values.Sensitivity;
            ApplyGraphics(_values.Graphics);
        }

        /// <summary>Turns vibration on or off; returns whether it is on.</summary>
        public bool SetVibration()
        {
            _values.Vibration = !_values.Vibration;
            return _values.Vibration;
        }

        /// <summary>Vibrates the device for a hit, when vibration is on.</summary>
        public void HandleVibration()
        {
            if (_values.Vibration) Handheld.Vibrate();
        }

        /// <summary>Switches between the cell shader and the plain one; returns whether the cell shader is on.</summary>
        public bool SetGraphics() => SetGraphics(!_values.Graphics);

        public bool SetGraphics(bool cellShader)
        {
            _values.Graphics = cellShader;
            ApplyGraphics(cellShader);
            return cellShader;
        }

        /// <summary>The next language there are strings in, after the last one the first.</summary>
        public void NextLanguage()
        {
            var languages = _localization.Languages;
            if (languages.Count == 0) return;
            var index = 0;
            for (var i = 0; i < languages.Count; i++)
                if (languages[i] == _localization.Language) index = i;
            _localization.SetLanguage(languages[(index + 1) % languages.Count]);
        }

        public void Save()
        {
            _dataService.SetObject(SaveKey, _values);
            _dataService.Save();
        }

        private void ApplyGraphics(bool cellShader)
        {
            if (_graphics != null) _graphics.SetGraphics(cellShader);
        }

        [Serializable]
        private class Values
        {
            public float Volume = 1f;
            public float Sensitivity = 1f;
            public bool Vibration = true;
            public bool Graphics = true;
        }
    }
}
