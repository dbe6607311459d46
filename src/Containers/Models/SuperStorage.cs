/*
 * Makes several storages act as one by concatenating their cell arrays in the order they were
 * added. Because Cells holds references to the members' own Cell objects, edits go straight to the
 * member storages. Selection, Find, Clear, listeners and Fire are forwarded to the members, and a
 * SuperStorage cannot contain another one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Things.Models;

namespace Containers.Models{
	public class SuperStorage : IStorage{
		private readonly List<IStorage> _containers = new List<IStorage>();
		private readonly List<Action> _listeners = new List<Action>();

		public SuperStorage(string uid){
			Uid = uid;
		}

		public string Uid{ get; private set; }
		public Cell[] Cells{ get; private set; }
        
		public Cell Selected {
			// Returns the selected cell of the first member that has one.
			get { return _containers.Where(container => container.Selected != null).Select(container => container.Selected).FirstOrDefault(); }
		}
		
		/// <summary>
		/// Sums the members' current lengths. This matches Cells.Length only after Add or Resize
		/// has rebuilt the array.
		/// </summary>
		public int Length{
			get{ return _containers.Sum(container => container.Length); }
		}

		/// <summary>
		/// On the first Add, Cells is that member's own array. Each later Add builds a new
		/// concatenated array. Example: adding a with 3 cells and then b with 2 gives 5 cells,
		/// where index 3 is b's first cell.
		/// </summary>
		public void Add(IStorage storage) {
			if (storage == this) { throw new Exception("Circular dependency."); }
			if (storage is SuperStorage) { throw new Exception("Do not put any SuperContainer into SuperContainers!"); }

			_containers.Add(storage);

			if (Cells == null) {
				Cells = _containers[0].Cells;
			}
			else {
				Cells = new Cell[Length];
				var index = 0;
				foreach (var container in _containers) {
					foreach (var cell in container.Cells) {
						Cells[index] = cell;
						index++;
					}
				}
			}
		}
        
		public Cell Find(ThingType kind) {
			return _containers.Select(container => container.Find(kind)).FirstOrDefault(cell => cell != null);
		}

		/// <summary>
		/// Cells holding an item whose uid text is "None" are skipped. A type is listed once per
		/// cell holding it, so duplicates stay.
		/// </summary>
		public ThingType[] GetThingTypes() {
			var result = new List<ThingType>();
			foreach (var storage in _containers) {
				var thingTypes = storage.Cells.Where(cell => cell.Thing != null && cell.Thing.Uid.Uid != "None").Select(cell => cell.Thing.Uid);
				result.AddRange(thingTypes);
			}
			return result.ToArray();
		}

		public void Clear() {
			foreach (var storage in _containers) {
				storage.Clear();
			}
		}

		/// <summary>
		/// Registers only on members added so far, so a storage added later does not get this
		/// callback.
		/// </summary>
		public void Listen(Action callback) {
			foreach (var container in _containers) {
				container.Listen(callback);
			}
		}
		
		public void Unlisten(Action callback) {
			foreach (var container in _containers) {
				container.Unlisten(callback);
			}
		}

		/// <summary>
		/// Each member fires its own listeners, so a callback registered through this object runs
		/// once per member.
		/// </summary>
		public void Fire() {
			foreach (var container in _containers) {
				container.Fire();
			}
		}
		
		/// <summary>
		/// The size argument is not read. The flat array is rebuilt from each member's current
		/// cells, which picks up members that have grown.
		/// </summary>
		public void Resize(int size) {
			var length = 0;
			foreach (var container in _containers) {
				length+=container.Length;
			}
			Cells = new Cell[length];
			var index = 0;
			foreach (var container in _containers) {
				foreach (var cell in container.Cells) {
					Cells[index] = cell;
					index++;
				}
			}
		}
	}
}
