/*
 * A fixed array of Cell objects identified by a uid, with a list of change callbacks. Cells are
 * created at construction. Resize may only grow the array and keeps the existing Cell objects.
 * Listeners run only when Fire is called, since changing a cell does not notify anyone.
 */
using System;
using System.Collections.Generic;
using Things.Models;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Containers.Models {
    [Serializable]
    public class Storage : IStorage {
        private readonly string _saveKey;
        private readonly List<Action> _listeners = new List<Action>();

        public Storage(Settings settings) {
            Uid = settings.Uid;
            Resizable = settings.Resizable;
            _saveKey = "Container[" + settings.Uid + "].DataRaft";
            Cells = new Cell[settings.Size];
            for (int i = 0, len = settings.Size; i < len; i++) {
                Cells[i] = new Cell();
            }
        }

        public string Uid { get; private set; }
        public bool Resizable { get; private set; }
        public Cell[] Cells { get; private set; }

        /// <summary>
        /// Returns the first selected cell in index order, or null when none is selected.
        /// </summary>
        public Cell Selected {
            get {
                for (int i = 0, len = Cells.Length; i < len; i++) {
                    if (Cells[i].Selected) {
                        return Cells[i];
                    }
                }
                return null;
            }
        }

        public int Length {
            get { return Cells.Length; }
        }

        /// <summary>
        /// The new array is first filled with fresh cells, then the old cells overwrite its leading
        /// slots. Example: growing from 4 to 6 keeps the four old objects and adds two empty ones.
        /// A smaller size throws and leaves Cells unchanged.
        /// </summary>
        public void Resize(int size){
            var newCells = new Cell[size];
            for (var i = 0; i < size; i++) {
                newCells[i] = new Cell();
            }
            if (size >= Cells.Length) { // INCREASE
                Cells.CopyTo(newCells, 0);
                Cells = newCells;
            }
            else { // DECREASE
                throw new Exception("Вместимость нового рюкзака не может быть меньше прежнего!");
            }
        }

        /// <summary>
        /// Returns the lowest-index cell holding the given kind, or null.
        /// </summary>
        public Cell Find(ThingType kind) {
            for (int i = 0, len = Cells.Length; i < len; i++) {
                if (Cells[i].Thing != null && Cells[i].Thing.Uid == kind) {
                    return Cells[i]; 
                }
            }
            return null;
        }
        
        public void Clear() {
            for (int i = 0, len = Cells.Length; i < len; i++) {
                Cells[i].Reset();
            }
        }

        /// <summary>
        /// A callback registered twice is still kept once, so it runs once per Fire.
        /// </summary>
        public void Listen(Action callback) {
            if (!_listeners.Contains(callback)) {
                _listeners.Add(callback);
            }
        }

        public void Unlisten(Action callback) {
            if (_listeners.Contains(callback)) {
                _listeners.Remove(callback);
            }
        }

        /// <summary>
        /// Runs callbacks in registration order. A callback must not call Listen or Unlisten on
        /// this storage while Fire runs, because changing the list during the foreach throws.
        /// </summary>
        public void Fire() {
            foreach (var callback in _listeners) {
                callback.Invoke();
            }
        }

        /// <summary>
        /// Construction input. Resizable is only copied into the storage's property.
        /// </summary>
        [Serializable]
        public class Settings {
            public string Uid;
            public int Size;
            public bool Resizable;
        }

    }
}
