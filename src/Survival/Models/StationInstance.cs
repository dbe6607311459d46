/*
 * Wraps one placed station. At construction it picks storages and a production strategy from the
 * station kind, watches the storages to keep an empty or filled state, and restores the saved
 * recipe. Persistent values live in the shared Data entries (timestamp, recipe index, progress),
 * which the instance reads and writes in place. Refresh is the periodic tick: it measures the time
 * elapsed since the stored timestamp, resets or announces the recipe, advances production, then
 * saves the new timestamp.
 */
using System;
using System.Linq;
using Survival.Signals;

namespace Survival.Models
{
    public class StationInstance
    {
        public enum StoragesStateEnum { None, Empty, FilledOut }
        /// <summary>
        /// Starts with a no-op handler so the StoragesState setter can invoke it without a null
        /// check.
        /// </summary>
        public event Action<StoragesStateEnum> OnStoregesState = state => { };

        public bool Destroyed;
        private bool _isStart;
            
        public readonly string Uid;

        private readonly Station _station;
        public readonly Containers.IStorage StorageInput;
        public readonly Containers.IStorage StorageOutput;

        public readonly LongEntry[] Data;

        private readonly Acme.Analytics.AnalyticsManager _analitics;
        private readonly Statistics.Signals.StatisticsAdd _statisticsAdd;
        
        private readonly LongEntry _timestamp;

        private readonly LongEntry _currentReciept;
        
        public readonly Manufactures.IManufacture Manufacture;
        public readonly Manufactures.Heat Heat;
        
        /// <summary>
        /// Leaves every field at its default, with no storages and no Manufacture.
        /// </summary>
        public StationInstance()
        {
        }

        public StationInstance(string uid, Station station, Containers.IStorage[] storage, LongEntry[] data, Acme.Analytics.AnalyticsManager analitics, CollectItems collectItems, Statistics.Signals.StatisticsAdd statisticsAdd)
        {
            Uid = uid;
            Data = data;
            _analitics = analitics;
            _statisticsAdd = statisticsAdd;
            _station = station;
            
            // Saved entries are looked up by key. Each is null when Data lacks the key, and
            // SingleOrDefault throws if the key appears more than once.
            _timestamp = Data.SingleOrDefault(x => x.Key == "Timestamp");
            _currentReciept = Data.SingleOrDefault(f => f.Key == "Recipie");

            // Kinds that match no case leave the storages and Manufacture null.
            switch (station.Kind)
            {
                case "Manufacture":
                {
                    StorageInput = storage[0];
                    StorageOutput = storage[1];
                    
                    // Both storages share one callback that rechecks both of them whenever either
                    // one changes.
                    Action action = () => CheckStorages(StorageInput, StorageOutput);
                
                    StorageInput.Listen(action);
                    StorageOutput.Listen(action);
                    // Runs before SetReciept so StoragesState is already known when the saved
                    // recipe is restored. The first check always raises OnStoregesState, because
                    // the state starts as None.
                    CheckStorages(StorageOutput, StorageInput);

                    var manufacture = new Manufactures.Manufacture(Name, _analitics, OnCraft)
                    {
                        Input = StorageInput.Cells,
                        Output = StorageOutput.Cells,
                        Progress = Data.SingleOrDefault(x => x.Key == "Progress")
                    };
                    Manufacture = manufacture;
                    SetReciept();
                }
                    break;

                // Same wiring as the Manufacture case, but no Progress entry is bound.
                case "Christmas":
                {
                    StorageInput = storage[0];
                    StorageOutput = storage[1];
                    
                    Action action = () => CheckStorages(StorageInput, StorageOutput);
                
                    StorageInput.Listen(action);
                    StorageOutput.Listen(action);
                    CheckStorages(StorageOutput, StorageInput);

                    var manufacture = new Manufactures.Manufacture(Name, _analitics, OnCraft)
                    {
                        Input = StorageInput.Cells,
                        Output = StorageOutput.Cells
                    };
                    Manufacture = manufacture;
                    SetReciept();
                }
                    break;
                
                // Output-only kinds get one storage, which is checked on its own.
                case "Fabric":
                {
                    StorageOutput = storage[0];
                    StorageOutput.Listen(() => CheckStorages(StorageOutput));
                    CheckStorages(StorageOutput);
                    
                    var fabric = new Manufactures.Fabric(Name, _analitics)
                    {
                        Output = StorageOutput.Cells,
                        Progress = Data.SingleOrDefault(x => x.Key == "Progress")
                    };
                    Manufacture = fabric;
                    SetReciept();
                }
                    break;
                
                case "Collector":
                {
                    StorageOutput = storage[0];
                    StorageOutput.Listen(() => CheckStorages(StorageOutput));
                    CheckStorages(StorageOutput); 
                    
                    var collector = new Manufactures.Collector(Name, _analitics)
                    {
                        Output = StorageOutput.Cells,
                        Progress = Data.SingleOrDefault(x => x.Key == "Progress")
                    };
                    
                    // Collect signals carry a station uid, and only those matching this instance
                    // reach the collector.
                    collectItems.Listen((u, item, count) =>
                    {
                        if (u == Uid)
                        {
                            collector.OnCollect(item, count);
                        }
                    });
                    
                    Manufacture = collector;
                    SetReciept();
                }
                    break;
                
                // A chest gets an input storage only, with no Manufacture and no recipe.
                case "Chest":
                    StorageInput = storage[0];
                    break;
            }
        }
        
        /// <summary>
        /// Name returns the station's Uid. It is what the manufactures receive and what the start
        /// event name begins with.
        /// </summary>
        public string Name => _station.Uid;
        public string Kind => _station.Kind;
        public StationRecipe[] Recipes => _station.Recipes;
        
        public StoragesStateEnum StoragesState
        {
            get => _storageState;
            private set
            {
                // Listeners are notified only on a real change.
                if (_storageState != value)
                {
                    _storageState = value;
                    OnStoregesState(value);
                }
            }
        }
        private StoragesStateEnum _storageState;

        /// <summary>
        /// Passed to the manufacture as its craft callback. It records the crafted amount under a
        /// key built from the item uid.
        /// </summary>
        private void OnCraft(string uid, int amount)
        {
            _statisticsAdd.Fire("craft.item." + uid, amount);
        }
        
        /// <summary>
        /// With a saved recipe entry, the saved index is applied only when some storage holds
        /// items, and otherwise nothing changes. Without the entry, recipe 0 is always chosen.
        /// </summary>
        public void SetReciept()
        {
            if (_currentReciept != null)
            {
                if (StoragesState == StoragesStateEnum.FilledOut)
                {
                    SetRecipe((int) _currentReciept.Value);
                }
            }
            else
            {
                SetRecipe(0);
            }
        }

        /// <summary>
        /// Sets FilledOut as soon as any cell of any given storage is non-empty, and Empty
        /// otherwise. The order of the storages only affects where the scan stops.
        /// </summary>
        private void CheckStorages(params Containers.IStorage[] storages)
        {
            foreach (var storage in storages)
            {
                foreach (var cell in storage.Cells)
                {
                    if (cell.IsEmpty() == false)
                    {
                        StoragesState = StoragesStateEnum.FilledOut;
                        return;
                    }
                }
            }
            StoragesState = StoragesStateEnum.Empty;
        }

        /// <summary>
        /// Same scan as CheckStorages, but it writes the backing field directly, so OnStoregesState
        /// is not raised even when the state changes.
        /// </summary>
        public StoragesStateEnum IsEmptyStorages(params Containers.IStorage[] storages)
        {
            foreach (var storage in storages)
            {
                foreach (var cell in storage.Cells)
                {
                    if (cell.IsEmpty() == false)
                    {
                        _storageState = StoragesStateEnum.FilledOut;
                        return StoragesStateEnum.FilledOut;
                    }
                }
            }
            _storageState = StoragesStateEnum.Empty;
            return StoragesStateEnum.Empty;
        }

        /// <summary>
        /// Needs a Timestamp entry in Data. A stored timestamp of zero is treated as unset and
        /// replaced, so the first call runs with a delta of 0.
        /// </summary>
        public void Refresh(long timestamp)
        {
            if (_timestamp.Value == 0)
            {
                _timestamp.Value = timestamp;
            }

            // Elapsed time is narrowed to int and clamped at zero, so a clock that moved back does
            // no work. Example: a stored 1000 and a timestamp of 1060 give a delta of 60.
            var delta = (int) (timestamp - _timestamp.Value);
            delta = delta >= 0 ? delta : 0;
            
            // When the recipe is no longer actual, a set recipe is reset and the start flag
            // cleared, so the next actual recipe is announced again.
            if (!Manufacture.RecipeIsActual())
            {
                if (Manufacture.Recipe != null)
                {
                    if (_isStart)
                    {
                        _isStart = false;
                    }
                    
                    Manufacture.Reset();
                }
            }
            else if(!_isStart)
            {
                // Announces a start once per run, naming the first result item. The statistics
                // event fires only on this transition.
                _isStart = true;

                var eventName = Name + ".Start." + Manufacture.Recipe.Result[0].Thing.Uid;
                UnityEngine.Debug.Log("!!!ALERT!!! " + eventName);
                _statisticsAdd.Fire(eventName, 1);
            }
            
            // Production runs before the timestamp is saved, so if Execute throws, the old
            // timestamp stays and the same span is covered again on the next tick.
            Execute(delta);
            
            _timestamp.Value = timestamp;
        }

        /// <summary>
        /// Stores the index in the saved entry when present, then assigns the recipe. An index
        /// outside Recipes throws.
        /// </summary>
        public void SetRecipe(int index)
        {
            if (_currentReciept != null)
            {
                _currentReciept.Value = index;
            }

            Manufacture.Recipe = Recipes[index];
        }

        /// <summary>
        /// Does nothing unless the recipe is actual. With Heat set, work is capped at the heat
        /// available and the duration the manufacture reports is consumed from it. Otherwise the
        /// full delta is passed on.
        /// </summary>
        private void Execute(int delta)
        {
            if (!Manufacture.RecipeIsActual() || Manufacture == null)
            {
                return;
            }

            if (Heat != null)
            {
                var duration = Manufacture.Execute(UnityEngine.Mathf.Min(Heat.Amount, delta));
                
                Heat.Consume(duration);
            }
            else
            {
                Manufacture.Execute(delta);
            }
        }
    }
}
