using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using Zenject;

namespace Acme.AbTest
{
    /// <summary>
    /// The A/B test the player takes part in. The player's group is drawn at random among the test's groups the
    /// first time it is asked for and kept in the data service, so it never changes afterwards. With no test set
    /// up (no Settings bound, or one not active) the player is in the first group and IsActive is false.
    /// </summary>
    public class AbTestManager
    {
        public const string GroupSaveKey = "AbTest.Group.";

        private readonly IDataService _dataService;
        private readonly Settings _settings;
        private int _group = -1;

        public AbTestManager(IDataService dataService, [Inject(Optional = true)] Settings settings)
        {
            _dataService = dataService;
            _settings = settings ?? new Settings();
        }

        public bool IsActive => _settings.Active && _settings.Groups.Count > 0;

        public string TestName => _settings.TestName;

        public TestType TestType => _settings.Type;

        /// <summary>The player's group: its index among the test's groups, drawn once and kept.</summary>
        public int GroupIndex
        {
            get
            {
                if (_group >= 0) return _group;
                if (!IsActive) return _group = 0;
                var key = GroupSaveKey + TestName;
                var saved = _dataService.GetInt(key, -1);
                if (saved >= 0 && saved < _settings.Groups.Count) return _group = saved;
                _group = UnityEngine.Random.Range(0, _settings.Groups.Count);
                _dataService.SetInt(key, _group);
                _dataService.Save();
                return _group;
            }
        }

        public string GetGroupName() =>
            _settings.Groups.Count > 0 ? _settings.Groups[Math.Min(GroupIndex, _settings.Groups.Count - 1)] : "Control";

        /// <summary>The variant of the data meant for the player's group (the first one when there are fewer).</summary>
        public T GetGroupData<T>(params T[] variants)
        {
            if (variants == null || variants.Length == 0) return default;
            var index = GroupIndex;
            return index < variants.Length ? variants[index] : variants[0];
        }

        [Serializable]
        public class Settings
        {
            public bool Active;
            public string TestName = string.Empty;
            public TestType Type = TestType.Control;
            public List<string> Groups = new List<string>();
        }
    }
}
