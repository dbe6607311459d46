/*
 * One inventory slot holding an Item reference, a quantity, a durability and a selection flag. The
 * slot is empty exactly when no item is set. Quantity changes through Add, SafeAdd and Remove, and
 * Remove empties the slot when the count reaches zero. CopyFrom and Swap move whole contents
 * between slots.
 */
using System;
using Things.Models;
using UnityEngine;

namespace Containers.Models {
    [Serializable]
	public class Cell {
		private Item _thing;
		private int _quantity;
		private int _durability;
        public bool Selected;
        
        public Cell() { }

        public Item Thing {
            get { return _thing; }
        }

		public int Durability {
			get { return _durability; }
		}
		
		/// <summary>
		/// Remaining fraction of the item's full durability, or 0 when that full value is not
		/// positive. Example: 30 left of 120 gives 0.25.
		/// </summary>
		public float DurabilityPercent {
			get { return _thing.Durability <= 0 ? 0 : (float)_durability / _thing.Durability; }
		}

		/// <summary>
		/// An empty slot has durability 0, so it also counts as broken.
		/// </summary>
		public bool IsBroken {
            get { return _durability < 1; }
        }
        
		public int Quantity {
			get { return _quantity; }
		}
		
		/// <summary>
		/// Durability restarts at the item's full value, and count is added to the existing
		/// quantity rather than replacing it. Example: a slot with 2 after Put(x, 3) holds 5.
		/// </summary>
		public void Put(Item item, int count = 1) {
			_thing = item;
			_durability = item.Durability;
			Add(count);
		}
		
		/// <summary>
		/// Overwrites all three values. Durability defaults to 0, so the slot reads as broken
		/// unless a durability is passed.
		/// </summary>
		public void Set(Item item, int count = 1, int durability = 0) {
			_thing = item;
			_quantity = count;
			_durability = durability;
		}
		
		public void SetDurability(int durability) {
			_durability = durability;
		}
		
		/// <summary>
		/// Throws once durability would drop below 0, and the decremented value of -1 is kept.
		/// </summary>
		public void UseItem() {
			_durability--;
			if (_durability < 0) {
				throw new Exception("[Item] Item durability can't by small 0!");
			}
		}
		
		public bool Contains(ThingType thing) {
			return _thing != null && _thing.Uid == thing;
		}

		public bool Contains(string thing) {
			return _thing != null && _thing.Uid.Uid == thing;
		}

		public bool IsEmpty() {
			return _thing == null;
		}
		
		public void Add(int count = 1) {
			if (count < 1) { throw new Exception("Count can't be smaller than 1"); }
			_quantity += count;
		}
		
		/// <summary>
		/// Clamps the total to the item's StackSize and drops the surplus. Example: quantity 8,
		/// stack size 10, SafeAdd(5) gives 10.
		/// </summary>
		public void SafeAdd(int count) {
			if (count < 1) { throw new Exception("Count can't be smaller than 1"); }
			var total = Quantity + count;
			if (total > _thing.StackSize) {
				_quantity = _thing.StackSize;
			}
			else {
				_quantity = total;
			}
		}
		
		/// <summary>
		/// The sign of count is ignored, so Remove(-3) acts like Remove(3). Reaching exactly zero
		/// resets the slot. Going below zero throws after the quantity has already been lowered.
		/// </summary>
		public void Remove(int count) {
			count = Mathf.Abs(count);
			_quantity -= count;
			if (_quantity == 0) {
				Reset();
			}
			else if (_quantity < 0) {
				throw new Exception(string.Format("Not enough of items{0}/{1}", Quantity, count));
			}
		}
		
		public void Reset() {
			_thing = null;
			_quantity = 0;
			Selected = false;
			_durability = 0; 
		}
		
		public void CopyFrom(Cell other) {
			_thing = other._thing;
			_quantity = other._quantity;
			_durability = other._durability;
			Selected = other.Selected;
		}
		
		/// <summary>
		/// Exchanges item, quantity and durability. Both selection flags are cleared rather than
		/// swapped.
		/// </summary>
		public void Swap(Cell other) {
			var tempThing = other._thing;
			var tempQuantity = other._quantity;
			var tempDurabilityQuantity = other._durability;
			
			other._thing = _thing;
			other._quantity = _quantity;
			other._durability = _durability;
					
			_thing = tempThing;
			_quantity = tempQuantity;
			_durability = tempDurabilityQuantity;
			
			Selected = false;
			other.Selected = false;
		}
	}
}
