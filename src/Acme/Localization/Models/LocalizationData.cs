using System;
using System.Collections.Generic;
using UnityEngine;

namespace Acme.Localization.Models
{
    /// <summary>
    /// The game's strings (the asset Resources/Localization): the languages, and for each key its text in each of
    /// them, in the order of Languages.
    /// </summary>
    [CreateAssetMenu(fileName = "Localization", menuName = "Acme/Localization")]
    public class LocalizationData : ScriptableObject
    {
        public List<string> Languages = new List<string>();
        public List<Entry> Entries = new List<Entry>();

        [Serializable]
        public class Entry
        {
            public string Key;
            public List<string> Values = new List<string>();
        }
    }
}
