/*
 * Checks the container controllers that ContainersFactory builds against a small item database. It
 * covers the stack container, which fills cells in order up to each item's stack size; the cell
 * container, which addresses cells by index; and a super stack spanning two storages. Every test
 * calls Factory, so each one gets a new factory and a new database. Every quantity asserted
 * follows from Database: Wood and Plank stack to 10 and Hook to 1.
 */
using Containers.Controllers;
using Containers.Models;
using Things.Models;
using UnityEngine;
using Xunit;

namespace Survival.Tests
{
    public class ContainersTests
    {
        /// <summary>
        /// Shared static item kinds; Database registers an Item under each one with the stack size
        /// the asserts depend on.
        /// </summary>
        private static readonly ThingType Wood = new ThingType("Wood");
        private static readonly ThingType Plank = new ThingType("Plank");
        private static readonly ThingType Hook = new ThingType("Hook");

        /// <summary>
        /// Hook's stack size of 1 means each Hook takes a whole cell, which the super stack test
        /// counts on to fill exactly 20 cells.
        /// </summary>
        private static Items Database()
        {
            var items = ScriptableObject.CreateInstance<Items>();
            items.List.Add(new Item { Uid = Wood, StackSize = 10 });
            items.List.Add(new Item { Uid = Plank, StackSize = 10 });
            items.List.Add(new Item { Uid = Hook, StackSize = 1, Durability = 20 });
            return items;
        }

        /// <summary>
        /// The second constructor argument is passed as null.
        /// </summary>
        private static ContainersFactory Factory() => new ContainersFactory(Database(), null);

        [Fact]
        public void StackContainerStacksUpToStackSizeThenSpillsAndRefusesWhenFull()
        {
            // Two cells of Wood at stack size 10 give room for 20 units.
            var stack = Factory().Stack(new Storage.Settings { Uid = "Backpack", Size = 2 });

            // A Put of 15 fills cell 0 to 10 and spills the other 5 into cell 1.
            Assert.True(stack.Put(Wood, 15));
            Assert.Equal(10, stack.Storage.Cells[0].Quantity);
            Assert.Equal(5, stack.Storage.Cells[1].Quantity);

            // Hook is refused because both cells already hold Wood, so a partly filled cell does
            // not take another kind.
            Assert.False(stack.Put(Hook));
            // Only 5 units of room remain (20 - 15), so 6 is refused while exactly 5 fits and
            // brings the count to 20.
            Assert.False(stack.IsEnoughSpace(Wood, 6));
            Assert.True(stack.Put(Wood, 5));
            Assert.Equal(20, stack.Count(Wood));
            Assert.False(stack.Put(Wood));
        }

        [Fact]
        public void StackContainerKeepsWhatFitsOfALargerPutAndTellsItsListeners()
        {
            var stack = Factory().Stack(new Storage.Settings { Uid = "Backpack", Size = 2 });
            stack.Put(Wood, 15);
            var fired = 0;
            stack.Listen(() => fired++);

            // With 5 units of room left, a Put of 6 returns false, yet the count still reaches 20.
            // The listener added after the first Put fires once, for the 5 units that were kept.
            Assert.False(stack.Put(Wood, 6));
            Assert.Equal(20, stack.Count(Wood));
            Assert.Equal(1, fired);
        }

        [Fact]
        public void StackContainerRemovesAcrossCellsOnlyWhenThereAreEnough()
        {
            var stack = Factory().Stack(new Storage.Settings { Uid = "Backpack", Size = 3 });
            stack.Put(Wood, 25);

            // 26 is more than the 25 held (10, 10, 5), so the call fails and nothing is removed.
            Assert.False(stack.Remove(Wood, 26));
            // Removing 12 leaves 13, and the next assert shows cell 0 was emptied by it.
            Assert.True(stack.Remove(Wood, 12));
            Assert.Equal(13, stack.Count(Wood));
            Assert.True(stack.Storage.Cells[0].IsEmpty());
        }

        [Fact]
        public void CellContainerCombinesTheSameKindAndSwapsOthers()
        {
            var factory = Factory();
            // Unlike the stack container, Put here names the target cell index.
            var cells = factory.Cell(new Storage.Settings { Uid = "Backpack", Size = 3 });
            Assert.True(cells.Put(0, Wood, 6));
            Assert.True(cells.Put(1, Wood, 7));
            Assert.True(cells.Put(2, Plank, 2));
            // Cell 2 holds Plank, so Wood put into it is refused.
            Assert.False(cells.Put(2, Wood));

            // 6 + 7 > 10: the target fills to the stack size, the rest stays behind
            Assert.True(cells.SwapOrCombine(0, cells.Storage.Cells[1]));
            Assert.Equal(10, cells.Storage.Cells[0].Quantity);
            Assert.Equal(3, cells.Storage.Cells[1].Quantity);

            // Wood and Plank differ, so the two cells exchange contents: cell 1 gets the 2 Plank
            // and cell 2 the 3 Wood.
            Assert.True(cells.SwapOrCombine(1, cells.Storage.Cells[2]));
            Assert.True(cells.Storage.Cells[1].Contains(Plank));
            Assert.Equal(2, cells.Storage.Cells[1].Quantity);
            Assert.True(cells.Storage.Cells[2].Contains(Wood));
            Assert.Equal(3, cells.Storage.Cells[2].Quantity);
        }

        [Fact]
        public void SuperStackOverBackpackAndBeltTakesItemsAcrossBoth()
        {
            var factory = Factory();
            // The non-resizable belt and the resizable backpack together give the super stack 5 +
            // 15 = 20 cells.
            var belt = new Storage.Settings { Size = 5, Uid = "Belt", Resizable = false };
            var backpack = new Storage.Settings { Size = 15, Uid = "Backpack", Resizable = true };
            var stack = factory.SuperStack(backpack, belt);

            Assert.Equal(20, stack.Storage.Length);
            // Each Hook fills a cell, so 20 Puts succeed and the 21st finds no room.
            for (var i = 0; i < 20; i++) Assert.True(stack.Put(Hook));
            Assert.False(stack.Put(Hook));

            // The belt's own storage, looked up by its settings, still has 5 cells and holds a
            // Hook in its last one, so the super stack filled the belt too.
            Assert.Equal(5, factory.Container(belt).Cells.Length);
            Assert.True(factory.Container(belt).Cells[4].Contains(Hook));
            Assert.Equal(20, stack.Count(Hook));
        }
    }
}
