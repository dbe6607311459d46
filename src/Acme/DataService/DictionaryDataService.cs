using System;
using System.Collections.Generic;
using System.Globalization;
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;

namespace Acme.DataService
{
    /// <summary>
    /// A named store of the game's saves: a dictionary of key → text (numbers, flags, JSON of objects) kept in
    /// PlayerPrefs as one JSON entry per store. Every change is written through to PlayerPrefs at once, so every
    /// instance of the same store (one per scene) sees it; Save() also writes PlayerPrefs to disk.
    /// </summary>
    public class DictionaryDataService : IDataService
    {
        /// <summary>The store the game keeps its progress in; other stores (the leaderboard) are named by their installer.</summary>
        public const string DefaultStore = "Game";

        private const string PrefsPrefix = "DataService.";

        private readonly string _prefsKey;
        private Dictionary<string, string> _values;
        private string _loadedFrom;

        public DictionaryDataService(string name = DefaultStore)
        {
            Name = string.IsNullOrEmpty(name) ? DefaultStore : name;
            _prefsKey = PrefsPrefix + Name;
        }

        public string Name { get; }

        public bool Has(string key) => Values.ContainsKey(key);

        public void Delete(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public void Save()
        {
            Write();
            PlayerPrefs.Save();
        }

        public string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var value) ? value : defaultValue;

        public void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
                ? result
                : defaultValue;

        public void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool GetBool(string key, bool defaultValue = false) =>
            Values.TryGetValue(key, out var value) && bool.TryParse(value, out var result) ? result : defaultValue;

        public void SetBool(string key, bool value) => Set(key, value ? bool.TrueString : bool.FalseString);

        /// <summary>The object saved under the key (a new copy each call), or default when there is none.</summary>
        public T GetObject<T>(string key)
        {
            if (!Values.TryGetValue(key, out var json) || string.IsNullOrEmpty(json)) return default;
            try
            {
                return JsonUtility.FromJson<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"[DataService] '{Name}': can't read '{key}' as {typeof(T).Name}: {e.Message}");
                return default;
            }
        }

        /// <summary>Saves the object's serialized fields as JSON; a null object deletes the key.</summary>
        public void SetObject<T>(string key, T value)
        {
            if (value == null)
            {
                Delete(key);
                return;
            }
            Set(key, JsonUtility.ToJson(value));
        }

        private void Set(string key, string value)
        {
            if (Values.TryGetValue(key, out var old) && old == value) return;
            Values[key] = value;
            Write();
        }

        /// <summary>The store as PlayerPrefs holds it now: read again whenever PlayerPrefs changed under this
        /// instance (another scene's instance wrote it, or the prefs were cleared).</summary>
        private Dictionary<string, string> Values
        {
            get
            {
                var raw = PlayerPrefs.GetString(_prefsKey, null);
                if (_values != null && (ReferenceEquals(raw, _loadedFrom) || raw == _loadedFrom))
                {
                    _loadedFrom = raw;
                    return _values;
                }
                _values = new Dictionary<string, string>();
                _loadedFrom = raw;
                if (string.IsNullOrEmpty(raw)) return _values;
                var store = JsonUtility.FromJson<Store>(raw);
                var count = Math.Min(store.Keys?.Count ?? 0, store.Values?.Count ?? 0);
                for (var i = 0; i < count; i++) _values[store.Keys[i]] = store.Values[i];
                return _values;
            }
        }

        private void Write()
        {
            var store = new Store();
            foreach (var pair in Values)
            {
                store.Keys.Add(pair.Key);
                store.Values.Add(pair.Value);
            }
            var raw = JsonUtility.ToJson(store);
            PlayerPrefs.SetString(_prefsKey, raw);
            _loadedFrom = PlayerPrefs.GetString(_prefsKey, null);
        }

        [Serializable]
        private class Store
        {
            public List<string> Keys = new List<string>();
            public List<string> Values = new List<string>();
        }
    }
}
