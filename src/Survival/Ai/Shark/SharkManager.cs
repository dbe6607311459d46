/*
 * Loads the stored SharkJson under "Shark.Data" on construction and counts each Damage signal of
 * kind "Shark" as one bite in it. Save writes the current object back under the same key, and
 * Create replaces it with a fresh SharkJson that later bites and saves use. Step does nothing, and
 * IsPaused has no setter or initializer, so it stays false.
 */
using Acme.Cloud.DataService.Interfaces;
using Save.Models;
using Spreadsheets.Stepables;
using Survival.Ai.Raft;
using Survival.Signals;
using UnityEngine;

namespace Survival.Ai.Shark
{
    public class SharkManager : IStepable
    {
        private readonly IDataService _dataService;
        private readonly Damage _onDamage;
        private readonly RaftManager _raftManager;

        public SharkManager(IDataService dataService, Damage onDamage, RaftManager raftManager)
        {
            _dataService = dataService;
            _onDamage = onDamage;
            _raftManager = raftManager;
            _onDamage.Listen(OnDamage);
            Initialize();
        }

        private void OnDamage(string kind, int amount)
        {
            // Bites are not counted while no data object is held.
            if (kind == "Shark" && _json != null)
            {
                _json.BitesCount++;
            }
        }

        public bool IsPaused { get; }

        public void Step()
        {
        }



        private SharkJson _json;

        private void Initialize()
        {
            _json = _dataService.GetObject<SharkJson>("Shark.Data");
        }

        public void Save()
        {
            _dataService.SetObject<SharkJson>("Shark.Data", _json);
        }

        public SharkJson GetJson()
        {
            return _json;
        }

        public SharkJson Create()
        {
            _json = new SharkJson();
            return _json;
        }
    }
}
