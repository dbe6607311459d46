/*
 * Drives the backpack, the character panel, the belt and crafting in the Game scene by calling the
 * drag, drop and click handlers of their cells and buttons directly. xUnit builds a new instance
 * for each test, so the constructor starts the engine, keeps the container, backpack, stack
 * container and player record, and empties the backpack and belt every time. Items come in through
 * the AddItem signal, and windows open through WindowsController with a panel name. Storages are
 * read back as strings made by Show, such as "- Wood8" for an empty first cell and eight wood in
 * the second. Crafting is tested both through its window and straight on CraftingQueue.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Controllers;
using Construct.Model;
using Containers;
using Containers.Controllers;
using Host;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.Craft;
using Survival.Widgets.UI.Button;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>In the Game scene: the backpack (drag, split, remove, extend), the character panel, the belt
    /// and crafting, driven through their cells and buttons.</summary>
    public class InventoryTests
    {
        /// <summary>
        /// Set once per test in the constructor and shared by the helpers below.
        /// </summary>
        private readonly DiContainer _game;
        private readonly IStorage _backpack;
        private readonly StackContainer _inventory;
        /// <summary>
        /// The player record is edited directly to set level and dublons before the UI reads them.
        /// </summary>
        private readonly Save.Models.PlayerJson _player;

        public InventoryTests()
        {
            _game = Engine.Start();
            _backpack = _game.ResolveId<IStorage>("backpack");
            _inventory = _game.Resolve<StackContainer>();
            _player = _game.Resolve<PlayerManager>().GetPlayerJson();
            // Backpack and belt are emptied so that each test's Add calls decide what the cells
            // hold.
            _backpack.Clear();
            _game.ResolveId<IStorage>("belt").Clear();
        }

        [Fact]
        public void BackpackMovesSwapsSplitsStacksRemovesAndExtendsForDublons()
        {
            Add("Wood", 8);
            Add("Plastic", 3);
            Add("WoodenSpear", 1);
            Open<BackpackManager>("DragInventory");
            var cells = Cells(_game.Resolve<UIInventoryPanelExtendable>());
            var bar = _game.Resolve<UIInventoryPanel>();

            // Dropping Wood from the first cell on the empty sixth cell moves it.
            Drag(cells[0], cells[5]);
            Assert.Equal("- Plastic3 WoodenSpear1 - - Wood8", Show(_backpack, 6));
            // Dropping it on the occupied second cell swaps the two stacks.
            Drag(cells[5], cells[1]);
            Assert.Equal("- Wood8 WoodenSpear1 - - Plastic3", Show(_backpack, 6));

            Click(cells[1]);
            // Split acts on the cell selected by the click, halving 8 wood into 4 and 4.
            Click(Part<UISimpleButton>(bar, "split"));
            Assert.Equal(4, _backpack.Cells[1].Quantity);
            // The new half is taken as the last cell holding wood.
            var half = _backpack.Cells.Select((c, i) => i).Last(i => _backpack.Cells[i].Contains("Wood"));
            Assert.Equal(4, _backpack.Cells[half].Quantity);
            // Dropping a half back on its like merges the stacks to 8 and empties the source cell.
            Drag(cells[half], cells[1]);
            Assert.Equal(8, _backpack.Cells[1].Quantity);
            Assert.True(_backpack.Cells[half].IsEmpty());

            Click(cells[2]);
            // Remove clears the selected cell, here the spear.
            Click(Part<UISimpleButton>(bar, "remove"));
            Click(cells[1]);
            Click(Part<UISimpleButton>(bar, "remove"));
            Assert.Equal("- Wood8 - - - Plastic3", Show(_backpack, 6));

            // 100 dublons buy 5 cells for 50; the next 5 cost 100, more than is left: the alert, nothing taken.
            _player.Dublon = 100;
            var extendable = _game.Resolve<UIInventoryPanelExtendable>();
            Click(Part<UISimpleButton>(extendable, "buyCells"));
            var yesNo = _game.Resolve<YesNoPopup>();
            Assert.True(yesNo.gameObject.activeSelf);
            // One frame passes with the popup open before yes is pressed.
            EngineLoop.Step(1);
            Click(Part<UISimpleButton>(yesNo, "yesButton"));
            // Twenty cells means the five bought were added to the 15 before, and the panel shows
            // the same number.
            Assert.Equal(20, _backpack.Length);
            Assert.Equal(20, Cells(extendable).Count);
            Assert.Equal(50, _player.Dublon);
            Assert.False(yesNo.gameObject.activeSelf);

            // The second purchase shows the alert instead of the yes/no popup, and neither cells
            // nor dublons change.
            Click(Part<UISimpleButton>(extendable, "buyCells"));
            Assert.True(_game.Resolve<UIAlertPopup>().gameObject.activeSelf);
            Assert.False(yesNo.gameObject.activeSelf);
            Assert.Equal(20, _backpack.Length);
            Assert.Equal(50, _player.Dublon);
        }

        [Fact]
        public void CharacterPanelShowsThePlayerAndEquipmentSlotsTakeOnlyTheirKind()
        {
            _player.Level = 2;
            _player.Dublon = 35;
            Add("StrawHat", 1);
            Add("LeatherBoots", 1);
            Open<BackpackManager>("InventoryInfoNEW");
            var panel = _game.Resolve<UIInventoryInfoPanelNEW>();
            // Level 2 in the record is shown as "3".
            Assert.Equal("3", Part<UnityEngine.UI.Text>(panel, "level").text);
            Assert.Equal("35", Part<UnityEngine.UI.Text>(panel, "dublons").text);
            Assert.Equal("100", Part<UnityEngine.UI.Text>(panel, "hunger").text);
            Assert.Equal("100", Part<UnityEngine.UI.Text>(panel, "thirst").text);

            var equipment = _game.ResolveId<IStorage>("equipment");
            var slots = Cells(panel, "items");
            var cells = Cells(_game.Resolve<UIInventoryPanelExtendable>());
            // The boots, in the second cell, are refused by the first slot, so it stays empty.
            Drag(cells[1], slots[0]);
            Assert.True(equipment.Cells[0].IsEmpty());
            Drag(cells[0], slots[0]);
            // The hat goes to the first slot and the boots to the fourth.
            Drag(cells[1], slots[3]);
            Assert.Equal("StrawHat1 - - LeatherBoots1", Show(equipment, 4));
            // Moving the boots to a slot of another kind leaves equipment unchanged.
            Drag(slots[3], slots[1]);
            Assert.Equal("StrawHat1 - - LeatherBoots1", Show(equipment, 4));
            // Both items left the backpack when equipped.
            Assert.True(_backpack.Cells.All(c => c.IsEmpty()));
        }

        [Fact]
        public void AnEquippedItemDraggedOntoAnotherKindInTheBackpackStaysPut()
        {
            Add("StrawHat", 1);
            Add("LeatherBoots", 1);
            Open<BackpackManager>("InventoryInfoNEW");
            var slots = Cells(_game.Resolve<UIInventoryInfoPanelNEW>(), "items");
            var cells = Cells(_game.Resolve<UIInventoryPanelExtendable>());
            Drag(cells[0], slots[0]);
            // The boots move to the backpack's fourth cell before the hat is dragged onto them.
            Drag(cells[1], cells[3]); // the boots' own slot is the fourth

            Drag(slots[0], cells[3]); // the boots would go into the hat's slot
            Assert.Equal("StrawHat1 - - -", Show(_game.ResolveId<IStorage>("equipment"), 4));
            Assert.Equal("- - - LeatherBoots1", Show(_backpack, 4));
        }

        [Fact]
        public void BeltSlotIsSelectedAndABuildItemAsksForAConstructionPlace()
        {
            Add("Wood", 3);
            Add("ThatchFoundation", 2);
            Open<BackpackManager>("InventoryInfoNEW");
            var belt = Cells(_game.Resolve<UIInventoryInfoPanelNEW>(), "belt");
            var cells = Cells(_game.Resolve<UIInventoryPanelExtendable>());
            // Wood goes to the first belt cell, the foundation to the third.
            Drag(cells[0], belt[0]);
            Drag(cells[1], belt[2]);
            // The backpack is closed so the HUD belt, not the panel, takes the clicks.
            Click(Part<UISimpleButton>(_game.Resolve<UIBackpackView>(), "close"));

            string place = null;
            // The listener records the uid of any construction-place request.
            _game.Resolve<FindConstructionPlace>().Listen(uid => place = uid);
            var hud = Cells(_game.Resolve<UIHudBeltPanel>(), "belt");
            var storage = _game.ResolveId<IStorage>("belt");
            Click(hud[0]);
            Assert.True(storage.Cells[0].Selected);
            // Selecting the wood slot raises no request.
            Assert.Null(place);
            Click(hud[2]);
            Assert.True(storage.Cells[2].Selected);
            Assert.False(storage.Cells[0].Selected);
            // Selecting the foundation moves the selection and asks for a place with its uid.
            Assert.Equal("ThatchFoundation", place);
        }

        [Fact]
        public void CraftingListsVisibleRecipesInOrderAndCraftsFromTheInventory()
        {
            Recipe selected = null;
            // The listener keeps the last recipe selected, which the click below reads back.
            _game.Resolve<RecipeSelect>().Listen(recipe => selected = recipe);
            Open<CraftingManager>(null);
            var slots = Slots();
            // Clicking each slot in turn gives the recipes' display order.
            var order = slots.Select(slot => { Click(slot); return selected.Uid; }).ToList();
            Assert.Equal(new[] { "ThatchFoundation", "Bonfire", "WoodenSpear", "Fishingrod", "RainCatcher", "Plank", "Boat", "Collector" }, order);

            Add("Wood", 3);
            Add("Leaf", 1);
            Assert.False(Craft(slots[0]));
            // Three wood and one leaf: the missing leaf is shown in red as 1/2, and the third
            // entry is empty because the recipe needs no tool.
            Assert.Equal("item_wood 3/2, item_leaf <color=#ff0000ff>1</color>/2, -", CraftResources());
            Add("Leaf", 2);
            Assert.True(Craft(slots[0]));
            Assert.Equal(1, _inventory.Count(new ThingType("ThatchFoundation")));
            // Crafting uses 2 wood and 2 leaves: 3 − 2 leaves 1 of each.
            Assert.Equal(1, _inventory.Count(new ThingType("Wood")));
            Assert.Equal(1, _inventory.Count(new ThingType("Leaf")));
        }

        [Fact]
        public void CraftIsRefusedBelowTheRecipesLevelAndWithoutItsTool()
        {
            _player.Level = 0;
            Add("Wood", 10);
            Add("Plastic", 4);
            Open<CraftingManager>(null);
            var slots = Slots();
            // At level 0 the fifth recipe, RainCatcher, is refused despite enough materials.
            Assert.False(Craft(slots[4]));
            Assert.Equal(0, _inventory.Count(new ThingType("RainCatcher")));

            Assert.False(Craft(slots[5]));
            // The Plank recipe lists a wooden hammer as its tool; with none, 0/1 shows in red.
            Assert.Equal("item_wood 10/2, -, item_woodenhammer <color=#ff0000ff>0</color>/1", CraftResources());
            Add("WoodenHammer", 1);
            Assert.True(Craft(slots[5]));
            Assert.Equal(2, _inventory.Count(new ThingType("Plank")));
            // Two planks cost 2 of the 10 wood, and the hammer is kept.
            Assert.Equal(8, _inventory.Count(new ThingType("Wood")));
            Assert.Equal(1, _inventory.Count(new ThingType("WoodenHammer")));
        }

        [Fact]
        public void CraftingQueueNeedsEveryIngredientTimesTheQuantityAndSaysWhenCrafted()
        {
            var queue = _game.Resolve<CraftingQueue>();
            var spear = _game.Resolve<Items>().GetRecipe("WoodenSpear");
            var crafted = 0;
            _game.Resolve<ItemCrafted>().Listen(() => crafted++);
            Add("Wood", 8);
            Add("Rope", 3);
            Assert.True(queue.Check(spear, 1));
            // With 3 rope, one spear can be made but not two.
            Assert.False(queue.Check(spear, 2));
            Add("Rope", 1);
            // Two spears take all 8 wood and 4 rope, yet ItemCrafted is raised once for the Apply.
            queue.Apply(spear, 2);
            Assert.Equal(2, _inventory.Count(new ThingType("WoodenSpear")));
            Assert.Equal(0, _inventory.Count(new ThingType("Wood")));
            Assert.Equal(0, _inventory.Count(new ThingType("Rope")));
            Assert.Equal(1, crafted);
            // Applied with nothing left, it makes no spear and raises no signal.
            queue.Apply(spear, 1);
            Assert.Equal(2, _inventory.Count(new ThingType("WoodenSpear")));
            Assert.Equal(1, crafted);
        }

        /// <summary>
        /// Items come in through the same signal the game uses, given a uid and an amount.
        /// </summary>
        private void Add(string uid, int count) => _game.Resolve<AddItem>().Fire(uid, count);

        /// <summary>
        /// Fires the window type's open signal with the panel name; the crafting tests pass null.
        /// </summary>
        private void Open<TWindow>(string panel) where TWindow : Acme.Gui.Interfaces.IWindowManager, Acme.Gui.Interfaces.IOpen<string> =>
            _game.Resolve<WindowsController>().Window<TWindow, string>().Fire(panel);

        /// <summary>
        /// Slots are listed in hierarchy order under the recipes container.
        /// </summary>
        private List<UIRecipeSlot> Slots() =>
            Part<Transform>(_game.Resolve<UIRecipesPanel>(), "recipesContainer").GetComponentsInChildren<UIRecipeSlot>().ToList();

        /// <summary>Picks the recipe, presses craft and lets frames run until the button is free again; whether the item
        /// was made.</summary>
        private bool Craft(UIRecipeSlot slot)
        {
            var made = 0;
            System.Action count = () => made++;
            // The listener counts crafts made during this call only and is removed afterwards.
            _game.Resolve<ItemCrafted>().Listen(count);
            Click(slot);
            var button = Part<UICraftButton>(_game.Resolve<UICraftInfoPanel>(), "craftButton");
            Click(button);
            // Forty frames let the craft button finish playing before the count is read.
            EngineLoop.Step(40);
            Assert.False(button.Playing);
            _game.Resolve<ItemCrafted>().Unlisten(count);
            // True only if exactly one item was crafted.
            return made == 1;
        }

        /// <summary>What the craft info panel shows of the selected recipe's ingredients and tool: icon and amounts.</summary>
        private string CraftResources() => string.Join(", ", _game.Resolve<UICraftInfoPanel>().GetComponentsInChildren<UICraftResource>()
            .Select(r => Part<Text>(r, "label").text == "" ? "-" : $"{Part<Image>(r, "icon").sprite.name} {Part<Text>(r, "label").text}"));

        /// <summary>
        /// Looks only among direct children by name, so a wrong name gives null from Find and the
        /// call throws.
        /// </summary>
        private static T Part<T>(Component view, string name) => view.transform.Find(name).GetComponent<T>();

        /// <summary>
        /// Reads the cells of the named display, "inventory" when none is given.
        /// </summary>
        private static List<UIDragItemCell> Cells(Component view, string display = "inventory") =>
            Part<UIDragContainerDisplay>(view, display).Cells;

        /// <summary>
        /// A new event is made on each use.
        /// </summary>
        private static PointerEventData Pointer => new PointerEventData(EventSystem.current);

        /// <summary>
        /// Throws if the component does not handle pointer clicks.
        /// </summary>
        private static void Click(Component target) => ((IPointerClickHandler)target).OnPointerClick(Pointer);

        /// <summary>
        /// Begin on the source, drop on the target, end on the source, in the order the event
        /// system calls them.
        /// </summary>
        private static void Drag(UIDragItemCell from, UIDragItemCell to)
        {
            from.OnBeginDrag(Pointer);
            to.OnDrop(Pointer);
            from.OnEndDrag(Pointer);
        }

        /// <summary>
        /// Shows the first count cells, each empty one as "-" and others as uid and quantity with
        /// no space, e.g. "Wood8".
        /// </summary>
        private static string Show(IStorage storage, int count) => string.Join(" ",
            storage.Cells.Take(count).Select(c => c.IsEmpty() ? "-" : c.Thing.Uid.Uid + c.Quantity));
    }
}
