/*
 * Wraps an injected IStorage and Items database and answers questions about the storage's cells:
 * whether a thing is held, where the first free slot is, whether all slots are full, and which
 * cell is selected. It also clears the storage and forwards listener registration. Every call goes
 * straight to the shared storage, so wrappers built on the same storage instance see the same
 * cells.
 */
using System;
using System.Linq;
using Things.Models;

namespace Containers.Controllers {
    public abstract partial class AbstractContainer {
        public readonly IStorage Storage;
        protected readonly Items _database;

        [Zenject.Inject]
        protected AbstractContainer(IStorage storage, Items database) {
            Storage = storage;
            _database = database;
        }

        public Models.Cell Selected() {
            return Storage.Selected;
        }

        /// <summary>
        /// A value for which Is(Item.None) holds returns false without scanning any cell.
        /// </summary>
        public bool Contains(ThingType value) {
            return !value.Is(Item.None) && Storage.Cells.Any(t => t.Contains(value));
        }

        /// <summary>
        /// An empty string, or the literal text "null", returns false before any cell is checked.
        /// </summary>
        public bool Contains(string value) {
            return !string.IsNullOrEmpty(value) && value != "null" && Storage.Cells.Any(t => t.Contains(value));
        }

        public void Clear() {
            Storage.Clear();
        }

        /// <summary>
        /// Returns the zero-based index of the first empty cell, or -1 when there is none or when
        /// there are no cells. Example: cells [full, full, empty] move result from -1 to 0, 1 and
        /// 2, and 2 is returned.
        /// </summary>
        public int Empty() {
            var result = -1;
            foreach (var cell in Storage.Cells) {
                result++;
                if (cell.IsEmpty()) {
                    return result;
                }
            }
            return -1;
        }

        /// <summary>
        /// Also returns true for a storage with zero cells.
        /// </summary>
        public bool Full() {
            foreach (var cell in Storage.Cells) {
                if (cell.IsEmpty()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the cell reported by Storage.Selected loses its flag, which is the first selected
        /// cell when the storage is a Storage.
        /// </summary>
        public void Deselect() {
            var selected = Storage.Selected;
            if (selected != null) {
                selected.Selected = false;
            }
        }

        public void Listen(Action callback) {
            Storage.Listen(callback);
        }

        public void Unlisten(Action callback) {
            Storage.Unlisten(callback);
        }
    }
}
