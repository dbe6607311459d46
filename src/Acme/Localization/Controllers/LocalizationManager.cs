using System;
using System.Collections.Generic;
using System.Globalization;
using Acme.Cloud.DataService.Interfaces;
using Acme.Localization.Interfaces;
using Acme.Localization.Models;
using Acme.Localization.Signals;
using UnityEngine;

namespace Acme.Localization.Controllers
{
    /// <summary>
    /// The game's strings in the current language, read from the asset Resources/Localization. A missing text
    /// falls back to the first language's, then to the key itself. The language chosen is kept in the data
    /// service; SetLanguage fires OnLanguageChanged so that texts on screen read again.
    /// </summary>
    public class LocalizationManager : ILocalization
    {
        public const string AssetName = "Localization";
        public const string LanguageSaveKey = "Localization.Language";

        private readonly IDataService _dataService;
        private readonly LocalizationSignal.OnLanguageChanged _onLanguageChanged;
        private readonly List<string> _languages = new List<string>();
        private readonly Dictionary<string, List<string>> _texts = new Dictionary<string, List<string>>();
        private int _current;

        public LocalizationManager(IDataService dataService, LocalizationSignal.OnLanguageChanged onLanguageChanged)
        {
            _dataService = dataService;
            _onLanguageChanged = onLanguageChanged;
            Load(Resources.Load<LocalizationData>(AssetName));
            _current = Math.Max(0, _languages.IndexOf(ChooseLanguage()));
        }

        /// <summary>Every language the strings are in, in the data's order.</summary>
        public IReadOnlyList<string> Languages => _languages;

        public string Language => _languages.Count > 0 ? _languages[_current] : SystemLanguage.English.ToString();

        /// <summary>Makes the language current and keeps it; false when there are no strings in it.</summary>
        public bool SetLanguage(string language)
        {
            var index = _languages.IndexOf(language);
            if (index < 0)
            {
                Debug.LogWarning($"[Localization] no strings in '{language}'");
                return false;
            }
            _dataService.SetString(LanguageSaveKey, language);
            if (index == _current) return true;
            _current = index;
            _onLanguageChanged.Fire();
            return true;
        }

        public bool Has(string key) => key != null && _texts.ContainsKey(key);

        public string Get(string key)
        {
            if (key == null || !_texts.TryGetValue(key, out var values)) return key;
            if (_current < values.Count && !string.IsNullOrEmpty(values[_current])) return values[_current];
            return values.Count > 0 && !string.IsNullOrEmpty(values[0]) ? values[0] : key;
        }

        public string Get(string domain, string key) => Get(domain + "." + key);

        public string GetText(string key, object[] values)
        {
            var text = Get(key);
            if (values == null || values.Length == 0) return text;
            try
            {
                return string.Format(CultureInfo.InvariantCulture, text, values);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        private void Load(LocalizationData data)
        {
            if (data == null)
            {
                Debug.LogError($"[Localization] the asset '{AssetName}' is missing");
                return;
            }
            _languages.AddRange(data.Languages);
            foreach (var entry in data.Entries)
                if (!string.IsNullOrEmpty(entry.Key)) _texts[entry.Key] = entry.Values ?? new List<string>();
        }

        /// <summary>The language kept from before, else the device's when there are strings in it, else the first.</summary>
        private string ChooseLanguage()
        {
            var saved = _dataService.GetString(LanguageSaveKey, null);
            if (!string.IsNullOrEmpty(saved) && _languages.Contains(saved)) return saved;
            var system = Application.systemLanguage.ToString();
            return _languages.Contains(system) ? system : _languages.Count > 0 ? _languages[0] : system;
        }
    }
}
