/*
 * Creates storages and caches them by uid, wraps them in CellContainer or StackContainer, and
 * keeps a table of named LongEntry values. Combined containers built on a SuperStorage are cached
 * separately under generated uids. Load fills cached storages from a PlayerJson and fires their
 * listeners, and Save writes every cached storage and entry back into one. Resize grows the
 * "Backpack" storage and then rebuilds each combined container so it sees the new cells.
 */
using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using Containers.Models;
using Save.Models;
using Survival.Models;
using UnityEngine;
using Things.Models;
using Zenject;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using StringSplitOptions = System.StringSplitOptions;

namespace Containers.Controllers {
    public partial class ContainersFactory {
        public class Uids {
            public List<string> List = new List<string>();
        }

        private readonly IDataService _service;
        private readonly Items _database;
        /// <summary>
        /// Storages keyed by uid. The Container overloads hand out the same instance for a uid, so
        /// wrappers and combined containers share cells, and Save walks this dictionary.
        /// </summary>
        private readonly Dictionary<string, IStorage> _storages;
        private readonly Dictionary<string, AbstractContainer> _containers;
        /// <summary>
        /// Named LongEntry objects that Save writes and Load replaces as a whole.
        /// </summary>
        private readonly Dictionary<string, LongEntry> _entries;

        public ContainersFactory(Items database, IDataService service) {
            _storages = new Dictionary<string, IStorage>();
            _containers = new Dictionary<string, AbstractContainer>();
            _entries = new Dictionary<string, LongEntry>();

            _database = database;
            _service = service;
        }

        /// <summary>
        /// True while the data service still holds the "ListOfAllContainers" key, which Save
        /// deletes.
        /// </summary>
        private bool _hasOldContainers {
            get { return _service.Has("ListOfAllContainers"); }
        }

        /// <summary>
        /// The first call for a uid creates the storage. Later calls return the cached one and
        /// ignore the size and other settings passed in.
        /// </summary>
        public IStorage Container(Storage.Settings settings) {
            var uid = settings.Uid;
            if (!_storages.ContainsKey(uid)) {
                _storages[uid] = new Storage(settings);
            }
            return _storages[uid];
        }

        /// <summary>
        /// Unlike the settings overload, a length mismatch replaces the cached storage with a new
        /// empty one. Example: "Input.3" is cached with 10 cells and a call asks for 12, so a fresh
        /// 12-cell storage is cached, its old contents are not copied, and wrappers holding the old
        /// instance keep its cells.
        /// </summary>
        public IStorage Container(string uid, int length) {
            if (!_storages.ContainsKey(uid)) {
                _storages[uid] = new Storage(new Storage.Settings {
                    Size = length,
                    Uid = uid
                });
            }
            if (_storages[uid].Cells.Length != length) {
                _storages[uid] = new Storage(new Storage.Settings {
                    Size = length,
                    Uid = uid
                });
            }
            return _storages[uid];
        }

        public CellContainer Cell(Storage.Settings settings) {
            return new CellContainer(Container(settings), _database);
        }

        public CellContainer Cell(IStorage container) {
            return new CellContainer(container, _database);
        }

        public StackContainer Stack(Storage.Settings settings) {
            return new StackContainer(Container(settings), _database);
        }

        /// <summary>
        /// Wraps the given storage directly, without adding it to the cache.
        /// </summary>
        public StackContainer Stack(Storage storage) {
            return new StackContainer(storage, _database);
        }

        /// <summary>
        /// Returns the cached entry for the uid. Otherwise it caches and returns a new object
        /// carrying the key and value of `entry`, so the argument object itself is not stored.
        /// </summary>
        public LongEntry Entry(string uid, LongEntry entry) {
            if (_entries.ContainsKey(uid)) {
                return _entries[uid];
            }
            var result = new LongEntry {
                Key = entry.Key,
                Value = entry.Value
            };
            _entries[uid] = result;
            return result;
        }

        public StackContainer SuperStack(Storage.Settings a, Storage.Settings b) {
            return SuperStack(Container(a), Container(b));
        }

        public CellContainer SuperCell(Storage.Settings a, Storage.Settings b) {
            return SuperCell(Container(a), Container(b));
        }

        public CellContainer MultyCell(params Storage.Settings[] storages) {
            var result = new List<IStorage>();
            foreach (var storage in storages) {
                result.Add(Container(storage));
            }
            return MultyCell(result);
        }

        private StackContainer SuperStack(IStorage a, IStorage b) {
            // Each call builds a new SuperStorage over a and b. The uid suffix is the number of
            // combined containers already cached, so the third one created gets suffix 2.
            var result = new SuperStorage($"SuperStackContainer{_containers.Count}");
            result.Add(a);
            result.Add(b);
            if (!_containers.ContainsKey(result.Uid)) {
                _containers[result.Uid] = new StackContainer(result, _database);
            }
            return (StackContainer)_containers[result.Uid];
        }

        private CellContainer SuperCell(IStorage a, IStorage b) {
            var result = new SuperStorage($"SuperCellContainer{_containers.Count}");
            result.Add(a);
            result.Add(b);
            if (!_containers.ContainsKey(result.Uid)) {
                _containers[result.Uid] = new CellContainer(result, _database);
            }
            return (CellContainer)_containers[result.Uid];
        }

        /// <summary>
        /// Storages are appended in list order, and that order decides where each member's cells
        /// sit in the flat cell array.
        /// </summary>
        private CellContainer MultyCell(List<IStorage> storages) {
            var result = new SuperStorage($"MultyCellContainer{_containers.Count}");
            foreach (var storage in storages) {
                result.Add(storage);
            }
            if (!_containers.ContainsKey(result.Uid)) {
                _containers[result.Uid] = new CellContainer(result, _database);
            }
            return (CellContainer)_containers[result.Uid];
        }

        /// <summary>
        /// For each saved container the uid is renamed first, then Container(uid, length) reuses or
        /// replaces the cached storage. Saved cells are written with their quantity and durability,
        /// and Fire notifies that storage's listeners. Entries are rebuilt by pairing UidEntries[i]
        /// with Entries[i], and a repeated uid makes Dictionary.Add throw.
        /// </summary>
        public void Load(PlayerJson playerJson) {
            if (playerJson.Containers != null) {
                foreach (var data in playerJson.Containers) {
                    data.U = RenameOldContainer(data);
                    var cont = Container(data.U, data.C.Length);
                    for (var j = 0; j < cont.Cells.Length; j++) {
                        var cell = data.C[j];
                        // A cell is set only when its saved uid differs from string.Empty.
                        // Otherwise the slot keeps whatever the storage already held.
                        if (cell.U != string.Empty) {
                            cont.Cells[j].Set(_database.Get(cell.U), cell.Q, cell.D);
                        }
                    }
                    cont.Fire();
                }
            }

            if (playerJson.Entries != null) {
                _entries.Clear();
                for (var i = 0; i < playerJson.Entries.Length; i++) {
                    _entries.Add(playerJson.UidEntries[i], playerJson.Entries[i]);
                }
            }

        }

        /// <summary>
        /// Renames a uid whose first dot-separated part is "ChestNormal" to "Input." plus its
        /// second part, so "ChestNormal.7" becomes "Input.7". Any other uid is returned unchanged.
        /// </summary>
        private string RenameOldContainer(StorageJson storage) {
            var uid = storage.U;
            var list = uid.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (list.Length > 0 && list[0] == "ChestNormal") {
                uid = "Input." + list[1];
            }
            return uid;
        }

        public void Save(PlayerJson playerJson) {
            // Removes the legacy key from the data service once it is present.
            if (_hasOldContainers) {
                _service.Delete("ListOfAllContainers");
            }

            playerJson.Containers = new List<StorageJson>();
            foreach (var entry in _storages) {
                // Only storages in _storages are written. A combined container appears only
                // through member storages that are themselves cached.
                var cont = new StorageJson(entry.Key, entry.Value.Length);
                for (var j = 0; j < entry.Value.Cells.Length; j++) {
                    var cell = entry.Value.Cells[j];
                    cont.C[j] = CellData.Create(cell);
                }

                playerJson.Containers.Add(cont);
            }

            // These are parallel arrays: UidEntries[i] names Entries[i], the pairing Load reads
            // back.
            playerJson.UidEntries = new string[_entries.Count];
            playerJson.Entries = new LongEntry[_entries.Count];
            var jsonInc = 0;
            foreach (var entry in _entries) {
                playerJson.UidEntries[jsonInc] = entry.Key;
                playerJson.Entries[jsonInc] = entry.Value;
                jsonInc++;
            }
        }

        /// <summary>
        /// Only the cached storage whose uid is "Backpack" gets the new size, and Storage.Resize
        /// throws if that size is smaller. Each combined container is then resized so its flat cell
        /// array picks up the grown backpack. Example: the backpack goes from 20 to 30 cells, and a
        /// combined container holding it now exposes those 30 cells.
        /// </summary>
        public void Resize(int size) {
            foreach (var entry in _storages) {
                if (entry.Value.Uid == "Backpack") {
                    entry.Value.Resize(size);
                }
            }
            foreach (var entry in _containers) {
                entry.Value.Storage.Resize(size);
            }
        }

        /// <summary>
        /// Empties every cached storage and zeroes every entry's value, but keeps all keys, so
        /// existing wrappers stay bound to the same objects.
        /// </summary>
        public void RemoveAllContainers() {
            foreach (var entry in _storages.Values) {
                entry.Clear();
            }

            foreach (var entry in _entries.Values) {
                entry.Value = 0;
            }
        }

        /// <summary>
        /// Only removes the storage from the cache and reports whether it was there. Wrappers and
        /// combined containers that already reference it keep it.
        /// </summary>
        public bool RemoveContainer(string storageUid) {
            return _storages.Remove(storageUid);
        }
    }
}
