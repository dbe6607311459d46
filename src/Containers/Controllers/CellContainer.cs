/*
 * Edits a fixed array of storage cells addressed by index: putting, removing, swapping, merging
 * stacks and toggling selection. Item rules such as stackability and stack size come from the
 * injected items database, and every successful change calls Storage.Fire so listeners see the new
 * state. Each index-based method first passes the index through Check and leaves storage untouched
 * when it fails.
 */
using Containers.Models;
using UnityEngine;
using Zenject;

namespace Containers.Controllers
{
    public class CellContainer : AbstractContainer
    {
        [Inject]
        public CellContainer(IStorage storage, Things.Models.Items database)
            : base(storage, database)
        {
        }

        /// <summary>
        /// Accepts the thing only into an empty cell or one already holding the same type; the
        /// whole count goes in or nothing does.
        /// </summary>
        public bool Put(int index, Things.Models.ThingType thing, int count = 1)
        {
            if (!Check(index) || thing == Things.Models.Item.None || count < 1)
                return false;

            var cell = Storage.Cells[index];
            if (!cell.IsEmpty() && !cell.Thing.Is(thing)) return false;

            var target = _database.Get(thing);
            if (target.Stackable)
            {
                // For stackable things the total must fit the stack, e.g. stack size 10 with 7
                // held takes 3 but rejects 4.
                if (cell.Quantity + count <= target.StackSize)
                {
                    cell.Put(target, count);
                    Storage.Fire();
                    return true;
                }
            }
            else
            {
                // Non-stackable things occupy a cell alone, so only a single unit into an empty
                // cell is allowed.
                if (cell.IsEmpty() && count == 1)
                {
                    cell.Put(target, count);
                    Storage.Fire();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the lowest empty index, or -1 when every cell is occupied.
        /// </summary>
        public int FindFirstEmpty()
        {
            var size = Storage.Cells.Length;
            var index = -1;
            for (var i = 0; i < size; i++)
            {
                if (Storage.Cells[i].IsEmpty())
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        public bool Remove(int index, Things.Models.ThingType thing, int count = 1)
        {
            if (!Check(index) || thing == Things.Models.Item.None || count < 1)
                return false;

            var cell = Storage.Cells[index];
            // Only the type is checked; count goes to the cell without being compared to its
            // quantity.
            if (cell.IsEmpty() || !cell.Thing.Is(thing)) return false;
            cell.Remove(count);
            Storage.Fire();
            return true;
        }

        public bool Swap(int index, Cell other)
        {
            if (!Check(index)) return false;
            if (Storage.Cells[index] == other) return false;
            Storage.Cells[index].Swap(other);
            Storage.Fire();
            return true;
        }

        /// <summary>
        /// When both cells hold the same stackable thing, other's quantity is merged into this cell
        /// up to the stack size; otherwise the two cells swap contents.
        /// </summary>
        public bool SwapOrCombine(int index, Cell other)
        {
            if (!Check(index)) return false;
            var cell = Storage.Cells[index];
            if (cell == other) return false;
            if (cell.Thing != null && other.Thing != null && other.Thing.Stackable && other.Thing.Is(cell.Thing.Uid))
            {
                if (other.Quantity + cell.Quantity <= cell.Thing.StackSize)
                {
                    cell.Add(other.Quantity);
                    other.Reset();
                }
                else
                {
                    // Partial merge, e.g. stack 20, cell 15, other 10: moved = min(5, 10) = 5,
                    // leaving 20 and 5; a full cell moves 0 yet the method still returns true.
                    var moved = Mathf.Min(other.Thing.StackSize - cell.Quantity, other.Quantity);
                    if (moved > 0)
                    {
                        cell.Add(moved);
                        other.Remove(moved);
                    }
                }

                Storage.Fire();
                return true;
            }

            Storage.Cells[index].Swap(other);
            Storage.Fire();
            return true;
        }

        public void Select(int index)
        {
            if (Check(index))
            {
                Storage.Cells[index].Selected = true;
                Storage.Fire();
            }
        }

        public void Deselect(int index)
        {
            if (Check(index))
            {
                Storage.Cells[index].Selected = false;
                Storage.Fire();
            }
        }

        private bool Check(int index) => index > -1 && index < Storage.Length;
    }
}
