using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using Statistics.Models;
using Statistics.Signals;

namespace Statistics
{
    /// <summary>
    /// The game's counters. StatisticsInc / StatisticsAdd add to the local entries: those of the current game,
    /// kept by SaveLocal and emptied by ClearLocal when a new game starts. SaveGlobal (at death) adds what the
    /// local entries gained since the last SaveGlobal to the global entries, the totals over every game.
    /// GetEntry is the lifetime view: the global entries plus what the local ones have not given them yet.
    /// A key asked for with Listen fires StatisticEvent with its local entry each time it changes.
    /// </summary>
    public class StatisticsManager : IDisposable
    {
        public const string LocalSaveKey = "Statistics.Local";
        public const string GlobalSaveKey = "Statistics.Global";
        public const string MergedSaveKey = "Statistics.Merged";

        private readonly IDataService _dataService;
        private readonly StatisticsInc _onInc;
        private readonly StatisticsAdd _onAdd;
        private readonly StatisticEvent _onEvent;
        private readonly Dictionary<string, StatisticEntry> _local;
        private readonly Dictionary<string, StatisticEntry> _global;
        // The local entries as they were at the last SaveGlobal: what the global entries already hold of them.
        private readonly Dictionary<string, StatisticEntry> _merged;
        private readonly Dictionary<string, int> _listened = new Dictionary<string, int>();
        private bool _disposed;

        public StatisticsManager(IDataService dataService, StatisticsInc onInc, StatisticsAdd onAdd, StatisticEvent onEvent)
        {
            _dataService = dataService;
            _onInc = onInc;
            _onAdd = onAdd;
            _onEvent = onEvent;
            _local = Load(LocalSaveKey);
            _global = Load(GlobalSaveKey);
            _merged = Load(MergedSaveKey);
            _onInc.Listen(Inc);
            _onAdd.Listen(Add);
        }

        /// <summary>The local total of the key (0 when nothing was counted).</summary>
        public double Get(string key) => _local.TryGetValue(key, out var entry) ? entry.Total : 0d;

        /// <summary>The key's entry of the current game (an empty one when nothing was counted).</summary>
        public StatisticEntry GetLocalEntry(string key) =>
            _local.TryGetValue(key, out var entry) ? entry : new StatisticEntry(key);

        /// <summary>The key's entry over the finished games, or null when none counted it.</summary>
        public StatisticEntry GetGlobalEntry(string key) => _global.TryGetValue(key, out var entry) ? entry : null;

        /// <summary>The key's entry over every game, this one included (an empty one when nothing was counted).</summary>
        public StatisticEntry GetEntry(string key)
        {
            var result = _global.TryGetValue(key, out var global) ? global.Copy() : new StatisticEntry(key);
            if (_local.TryGetValue(key, out var local))
            {
                _merged.TryGetValue(key, out var merged);
                var count = local.Count - (merged?.Count ?? 0);
                result.Total += local.Total - (merged?.Total ?? 0d);
                result.Count += count;
                if (count > 0) result.Last = local.Last;
            }
            return result;
        }

        /// <summary>Fires StatisticEvent when the key changes, until as many Unlisten calls as Listen calls.</summary>
        public void Listen(string key)
        {
            _listened.TryGetValue(key, out var count);
            _listened[key] = count + 1;
        }

        public void Unlisten(string key)
        {
            if (!_listened.TryGetValue(key, out var count)) return;
            if (count <= 1) _listened.Remove(key);
            else _listened[key] = count - 1;
        }

        public void Inc(string key) => Add(key, 1d);

        public void Add(string key, double amount)
        {
            if (string.IsNullOrEmpty(key)) return;
            if (!_local.TryGetValue(key, out var entry)) _local[key] = entry = new StatisticEntry(key);
            entry.Add(amount);
            if (_listened.ContainsKey(key)) _onEvent.Fire(key, entry);
        }

        public void SaveLocal()
        {
            Save(LocalSaveKey, _local);
            Save(MergedSaveKey, _merged);
        }

        /// <summary>Adds to the global entries what the local ones gained since the last call, and keeps both.</summary>
        public void SaveGlobal()
        {
            foreach (var local in _local.Values)
            {
                _merged.TryGetValue(local.Key, out var merged);
                var count = local.Count - (merged?.Count ?? 0);
                if (count <= 0) continue;
                if (!_global.TryGetValue(local.Key, out var global)) _global[local.Key] = global = new StatisticEntry(local.Key);
                global.Total += local.Total - (merged?.Total ?? 0d);
                global.Count += count;
                global.Last = local.Last;
                _merged[local.Key] = local.Copy();
            }
            Save(GlobalSaveKey, _global);
            SaveLocal();
        }

        /// <summary>Empties the local entries (a new game starts); the global ones stay.</summary>
        public void ClearLocal()
        {
            _local.Clear();
            _merged.Clear();
            SaveLocal();
        }

        /// <summary>The scene ends: the local entries are kept for the next one.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _onInc.Unlisten(Inc);
            _onAdd.Unlisten(Add);
            SaveLocal();
        }

        private Dictionary<string, StatisticEntry> Load(string saveKey)
        {
            var result = new Dictionary<string, StatisticEntry>();
            var json = _dataService.GetObject<StatisticsJson>(saveKey);
            if (json?.Entries == null) return result;
            foreach (var entry in json.Entries)
                if (!string.IsNullOrEmpty(entry?.Key)) result[entry.Key] = entry;
            return result;
        }

        private void Save(string saveKey, Dictionary<string, StatisticEntry> entries)
        {
            _dataService.SetObject(saveKey, new StatisticsJson { Entries = new List<StatisticEntry>(entries.Values) });
        }

        [Serializable]
        private class StatisticsJson
        {
            public List<StatisticEntry> Entries = new List<StatisticEntry>();
        }
    }
}
