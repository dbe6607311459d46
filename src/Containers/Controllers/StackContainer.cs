/*
 * Treats the storage as an inventory addressed by item type rather than by cell index. Adding tops
 * up partly filled stacks of the same type before spilling into empty cells, and IsEnoughSpace
 * runs the same walk without changing anything so callers can test first. Counting, selecting and
 * removing scan every cell holding the type, and changes call Storage.Fire to notify listeners.
 */
using System.Linq;
using Containers.Models;
using Things.Models;
using UnityEngine;
using Zenject;
using Item = Things.Models.Item;

namespace Containers.Controllers
{
    public class StackContainer : AbstractContainer
    {
        [Inject]
        public StackContainer(IStorage storage, Things.Models.Items database)
            : base(storage, database)
        {
        }

        /// <summary>
        /// Worked example with stack size 20, cells [15 wood, empty, empty] and 30 wood: the first
        /// cell takes 5 (25 left), the next empty cell takes a full 20 (5 left), the last takes 5
        /// and the call returns true.
        /// </summary>
        public bool Put(ThingType value, int count = 1)
        {
            if (value.Is(Item.None) || count < 1) return false;
            var target = _database.Get(value);
            if (target == null) Debug.Log("[StackContainer] pick: " + value.Uid);
            var maxCount = target.StackSize;

            if (target.Stackable)
            {
                foreach (Cell tSlot in Storage.Cells)
                {
                    if (tSlot.Quantity >= maxCount) continue;
                    if (!tSlot.Contains(value)) continue;
                    if (tSlot.Quantity + count <= maxCount)
                    {
                        tSlot.Add(count);
                        Storage.Fire();
                        return true;
                    }

                    var freeSpace = maxCount - tSlot.Quantity;
                    tSlot.Add(freeSpace);
                    count -= freeSpace;
                }
            }

            // Find first free cell
            foreach (Cell cell in Storage.Cells)
            {
                if (cell.IsEmpty())
                {
                    // The leftover count fills empty cells one full stack at a time until the
                    // remainder fits in one.
                    if (count > maxCount)
                    {
                        count -= maxCount;
                        cell.Put(target, maxCount);
                    }
                    else
                    {
                        cell.Put(target, count);
                        Storage.Fire();
                        return true;
                    }
                }
            }

            // There is no empty cell
            Storage.Fire();
            // Units already placed stay in their cells when the call returns false for lack of
            // space.
            return false;
        }

        /// <summary>
        /// Mirrors Put step for step without mutating cells, so with unchanged storage its answer
        /// matches what Put would return.
        /// </summary>
        public bool IsEnoughSpace(ThingType value, int count = 1)
        {
            if (value.Is(Item.None) || count < 1) return false;
            var target = _database.Get(value);
            if (target == null) Debug.Log("[StackContainer] pick: " + value.Uid);
            var maxCount = target.StackSize;

            if (target.Stackable)
            {
                foreach (Cell tSlot in Storage.Cells)
                {
                    if (tSlot.Quantity >= maxCount) continue;
                    if (!tSlot.Contains(value)) continue;
                    if (tSlot.Quantity + count <= maxCount)
                    {
                        return true;
                    }

                    var freeSpace = maxCount - tSlot.Quantity;
                    count -= freeSpace;
                }
            }

            // Find first free cell
            foreach (Cell cell in Storage.Cells)
            {
                if (cell.IsEmpty())
                {
                    if (count > maxCount)
                    {
                        count -= maxCount;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            // There is no empty cell
            return false;
        }

        /// <summary>
        /// Returns the thing in the first non-empty cell, or the default value when every cell is
        /// empty.
        /// </summary>
        public Item Head() => Storage.Cells
            .Where(t => !t.IsEmpty())
            .Select(t => t.Thing)
            .FirstOrDefault();

        /// <summary>
        /// Marks every cell holding the type as selected and clears the rest; with no match,
        /// including Item.None which skips the loop, it throws, and cells already cleared stay
        /// cleared.
        /// </summary>
        public void Select(ThingType value)
        {
            var find = false;
            if (!value.Is(Item.None))
                foreach (Cell cell in Storage.Cells)
                {
                    if (cell.Contains(value))
                    {
                        cell.Selected = true;
                        find = true;
                    }
                    else
                    {
                        cell.Selected = false;
                    }
                }

            if (!find)
                throw new System.Exception($"No item of \"{value}\" kind in inventory!");

            Storage.Fire();
        }

        /// <summary>
        /// Total units of the type across all cells; Item.None counts as 0.
        /// </summary>
        public int Count(ThingType value) =>
            value.Is(Item.None) ? 0 : Storage.Cells.Where(t => t.Contains(value)).Sum(t => t.Quantity);

        public bool Remove(ThingType value)
        {
            if (value.Is(Item.None)) return false;

            foreach (Cell cell in Storage.Cells)
            {
                if (cell.Contains(value))
                {
                    cell.Remove(1);
                    Storage.Fire();
                    return true;
                }
            }

            return false;
        }

        public void RemoveSelected()
        {
            Storage.Selected.Remove(1);
            Storage.Fire();
        }

        public bool Remove(ThingType value, int count)
        {
            // The total check means the walk below never runs short: asking 7 from cells of 3 and
            // 5 empties the first (4 left) then takes 4 from the second.
            if (value.Is(Item.None) || Count(value) < count) return false;

            foreach (Cell cell in Storage.Cells)
            {
                if (cell.Contains(value))
                {
                    var olCount = cell.Quantity;
                    if (olCount >= count)
                    {
                        cell.Remove(count);
                        Storage.Fire();
                        return true;
                    }

                    cell.Remove(olCount);
                    count -= olCount;
                }
            }

            // Reached only when no cell holds the type, which the check above lets through for a
            // count of zero or less; no Fire happens on this path.
            Deselect();
            return true;
        }
    }
}
