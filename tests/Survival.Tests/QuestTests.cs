/*
 * Plays the Game scene frame by frame through EngineLoop and checks quests, the tutorial and the
 * description popups. Each test gets a fresh engine and a loaded scene from the constructor, fires
 * signals or taps views, steps the loop, then reads state back from QuestManager, the stack
 * container, the player's save data and views found in the scene. Every lookup goes through the
 * current scene's Zenject container, so the helpers depend on Load having refreshed it. Several
 * tests restart the scene to check what survives a reload.
 */
using System.Linq;
using Containers.Controllers;
using Host;
using InteractableDescription.Views;
using InteractableInterface.StandartView;
using Quests;
using Quests.Signals;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIPanels;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Things.Models;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>Quests, the tutorial and descriptions in the Game scene.</summary>
    public class QuestTests
    {
        /// <summary>
        /// Passed to EngineLoop.Step, so it counts loop steps rather than seconds; tests step by it
        /// after finishing a quest, before checking which quest awoke next.
        /// </summary>
        private const int QuestDelay = 125; // the tutorial awakes its next quest 4 s after the last one is done
        /// <summary>
        /// The container of the loaded scene's SceneContext. A reload builds a new context, so Load
        /// replaces this field and later resolutions reach the new scene.
        /// </summary>
        private DiContainer _game;

        /// <summary>
        /// xUnit makes a new instance for each Fact, so every test starts from a fresh engine with
        /// the Game scene already loaded.
        /// </summary>
        public QuestTests()
        {
            Engine.Fresh();
            // Scenes are registered after the reset and before the first load, which needs them.
            Scenes.Register();
            Load();
        }

        /// <summary>Starts the Game scene; a restart leaves the current one as the game does (it saves first).</summary>
        private void Load(bool restart = false)
        {
            // A restart resolves LevelManager from the old container, before _game is replaced
            // below.
            if (restart) Get<LoadLevelManager.LevelManager>().LoadScene("Game");
            else SceneManager.LoadScene("Game");
            // SceneManager.LoadScene finishes on a later frame, so the loop is stepped before the
            // new SceneContext is looked up.
            EngineLoop.Step(2);
            _game = Object.FindObjectOfType<SceneContext>().Container;
        }

        private T Get<T>() => _game.Resolve<T>();

        /// <summary>
        /// Lists started quests as "Uid:State" joined by spaces, for example "Tutorial01:Awake"; an
        /// empty string means no quest is started, which is how tests detect a completed quest.
        /// </summary>
        private string Started => string.Join(" ", Get<QuestManager>().Started.Select(q => $"{q.Uid}:{q.State}"));

        private int Count(string item) => Get<StackContainer>().Count(new ThingType(item));

        private Save.Models.PlayerJson Player => Get<PlayerManager>().GetPlayerJson();

        /// <summary>
        /// Fires a statistic increment and steps two frames so quest conditions react before the
        /// caller asserts.
        /// </summary>
        private void Collect(string statistic, double amount = 1)
        {
            Get<StatisticsAdd>().Fire(statistic, amount);
            EngineLoop.Step(2);
        }

        /// <summary>A view's serialized field, as the inspector shows it.</summary>
        private static System.Reflection.FieldInfo Field(System.Type type, string name) =>
            type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>
        /// Field returns null for a missing private field name, so a renamed field shows up here as
        /// a NullReferenceException.
        /// </summary>
        private static string Text(Component view, string field) => ((TMP_Text)Field(view.GetType(), field).GetValue(view)).text;

        /// <summary>
        /// Fails with one line per exception caught by the loop: its type, message and the first
        /// stack frame.
        /// </summary>
        private static void NoErrors() =>
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0])));

        [Fact]
        public void TheTutorialAwakesItsQuestsInTurnRewardsThemAndKeepsItsPlaceAcrossARestart()
        {
            // The first launch's tutorial shows its hints in turn: walking, then looking around.
            var hints = Object.FindObjectOfType<Tutorial.UITutorialView>().GetComponentsInChildren<Tutorial.UITutorialElement>(true);
            // Single also asserts that exactly one hint is active at a time.
            string Hint() => hints.Single(h => h.gameObject.activeSelf).Uid;
            Assert.Equal("Move", Hint());
            // Taken before the first quest so the reward can be checked as a difference from the
            // start kit.
            var wood = Count("Wood"); // the start kit's
            NewGameTests.LookAround();
            Assert.Equal("Tutorial01:Awake", Started);
            Assert.Equal("HookDrop", Hint());
            Assert.Equal("Hold the action button and release it to throw the hook.",
                Text(Object.FindObjectOfType<Survival.Views.TextMessage.UITextMessage>(), "_text"));

            // Picking up debris meets the condition; the HUD's quest panel takes the quest: its reward and experience.
            Assert.Contains(Object.FindObjectOfType<UIHudQuestPanel>().GetComponentsInChildren<UIQuestButton>(), b => b.Uid == "Tutorial01");
            // Completing Tutorial01 empties Started, adds 2 wood and sets experience to 10.
            Collect("resource.collected.all");
            Assert.Equal("", Started);
            Assert.Equal(wood + 2, Count("Wood"));
            Assert.Equal(10, Player.CurrentExpirience);

            EngineLoop.Step(QuestDelay);
            Assert.Equal("Tutorial02:Awake", Started);

            // After the restart, Tutorial02 is still the awake quest and the wood total is
            // unchanged, so the reward is not granted twice.
            Load(restart: true);
            EngineLoop.Step(QuestDelay);
            Assert.Equal("Tutorial02:Awake", Started);
            Assert.Equal(wood + 2, Count("Wood"));
            NoErrors();
        }

        [Fact]
        public void AQuestDoneJustAfterARestartAwakesOnlyTheNextOne()
        {
            NewGameTests.LookAround();
            // Right after this restart Tutorial01 is handed in; the check below is that only
            // Tutorial02 follows, with nothing awoken twice.
            Load(restart: true); // the kept quest is awoken again in 4 s; the player hands it in before that
            Collect("resource.collected.all");
            EngineLoop.Step(QuestDelay);
            Assert.Equal("Tutorial02:Awake", Started);
        }

        [Fact]
        public void TheTutorialPointsAtItsStepsElementAndMovesOnWhenItIsPressed()
        {
            // Firing Awake directly skips the tutorial's order and its delay.
            Get<QuestSignals>().Awake.Fire("Tutorial02"); // its step: the hook on the belt (the start kit's)
            EngineLoop.Step(2);

            // Looked up again on each call because a restart replaces the scene's objects.
            InteractableComponentBelt Hook() => Object.FindObjectsOfType<InteractableComponentBelt>().Single(c => c.ComponentUid == "Hook");
            Assert.True(Hook().IsSelected);
            Assert.Equal(Hook().transform.position, Object.FindObjectOfType<InteractableSelecter>().transform.position);

            Load(restart: true); // the step is kept: pointed at again once the interface is up
            EngineLoop.Step(3);
            var hook = Hook();
            Assert.True(hook.IsSelected);

            // A null event is enough for the click handler. Pressing the step's element deselects
            // it and removes the selecter.
            hook.OnPointerClick(null);
            EngineLoop.Step(2);
            Assert.False(hook.IsSelected);
            Assert.Null(Object.FindObjectOfType<InteractableSelecter>());
        }

        [Fact]
        public void ConditionsCountFromTheQuestsAwakingAndItemsCountWhileHeld()
        {
            // These 15 come before the quest awakes and do not count: 15 after it leaves the quest
            // awake, and 5 more reach 20 and complete it.
            Collect("resource.collected.all", 15);
            Get<QuestSignals>().Awake.Fire("Tutorial16"); // 20 things picked up
            Collect("resource.collected.all", 15);
            Assert.Equal("Tutorial16:Awake", Started);
            Collect("resource.collected.all", 5);
            Assert.Equal("", Started);

            // Held items count even when added before awaking: 1 before plus 1 after makes the 2
            // the quest needs.
            Get<AddItem>().Fire("Metal", 1);
            Get<QuestSignals>().Awake.Fire("Tutorial19"); // 2 metal in the backpack
            EngineLoop.Step(2);
            Assert.Equal("Tutorial19:Awake", Started);
            Get<AddItem>().Fire("Metal", 1);
            EngineLoop.Step(2);
            Assert.Equal("", Started);
            // After the reward the backpack's rope total is 4.
            Assert.Equal(4, Count("Rope")); // its reward
        }

        [Fact]
        public void AfterTheTutorialsLastQuestThePlayerIsDone()
        {
            var done = 0;
            Get<TutorialDone>().Listen(() => done++);
            NewGameTests.LookAround();
            // Each statistic completes the tutorial quest awake at that moment; stepping by the
            // delay awakes the next one, and the flag stays false throughout.
            foreach (var statistic in new[] { "resource.collected.all", "hook.dropDistance", "craft.item.WoodenSpear",
                         "craft.item.Fishingrod", "craft.item.Bonfire", "player.fishCaught", "craft.item.RainCatcher" })
            {
                Assert.False(Player.IsDoneTutorial);
                Collect(statistic);
                EngineLoop.Step(QuestDelay);
            }
            Assert.Equal("Tutorial08:Awake", Started);
            // Three leaves finish Tutorial08, which sets IsDoneTutorial and fires TutorialDone
            // exactly once; quests go on afterwards, with Tutorial33 awaking next.
            Collect("resource.collected.Leaf", 3);
            Assert.True(Player.IsDoneTutorial);
            Assert.Equal(1, done);
            EngineLoop.Step(QuestDelay);
            Assert.Equal("Tutorial33:Awake", Started);
        }

        [Fact]
        public void TappingAQuestShowsItsTextWhoseLinksOpenTheRecipeOrDescribeAThing()
        {
            // The HUD's quest panel takes the quest that awakes and describes it; a tap hides and shows it again.
            Get<QuestSignals>().Awake.Fire("Tutorial03");
            EngineLoop.Step(2);
            var quest = Object.FindObjectOfType<UIHudQuestPanel>().GetComponentsInChildren<UIQuestButton>()
                .Single(b => b.Uid == "Tutorial03").GetComponent<QuestObjectDescription>();
            // The description shows by itself when the quest awakes, so the first tap hides it and
            // the second shows it again.
            Assert.NotNull(Object.FindObjectOfType<QuestDescription>());
            quest.OnPointerDown(null);
            EngineLoop.Step(2);
            Assert.Null(Object.FindObjectOfType<QuestDescription>());
            quest.OnPointerDown(null);
            EngineLoop.Step(2);
            var description = Object.FindObjectOfType<QuestDescription>();
            Assert.Equal("Craft a wooden spear", Text(description, "_title"));
            Assert.Contains("<link=\"Craft.WoodenSpear\">", description.GetComponentInChildren<InteractableDescription.Component.LinkComponent>().Text);

            var link = Get<LinkObjectDescription>();
            // A link starting with Description. opens a thing's description, Craft. opens the
            // recipes panel, and Station. opens a built station.
            link.Show("Description.Bonfire", description);
            EngineLoop.Step(2);
            Assert.Equal("Bonfire", Text(Object.FindObjectOfType<LinkDescription>(), "_title"));

            link.Show("Craft.WoodenSpear", description);
            EngineLoop.Step(2);
            Assert.True(Get<UIRecipesPanel>().gameObject.activeInHierarchy);
            // Closes the recipes panel before the next link is tried.
            Get<Acme.Gui.Signals.OnBack>().Fire();

            // The station link needs a built bonfire to open, so one is placed near the origin.
            Get<Construct.Model.Builder>().Create(Get<Construct.Model.Constructions>().Find("Bonfire"), Construct.Air.Center,
                new Vector3(1f, 0f, 1f), Quaternion.identity);
            link.Show("Station.Campfire", description);
            EngineLoop.Step(2);
            Assert.Equal("Campfire", Get<StationManager>().Current?.Name);

            // Shown for 5 s, then it hides.
            EngineLoop.Step(160);
            Assert.Null(Object.FindObjectOfType<QuestDescription>());
        }

        [Fact]
        public void TappingAStatusOrAnItemDescribesItAndCloseHidesIt()
        {
            var status = Object.FindObjectsOfType<UIStatus>().Single(s => s.Uid == "Hunger").GetComponent<ObjectDescription>();
            status.OnPointerDown(null);
            EngineLoop.Step(2);
            var simple = Object.FindObjectOfType<SimpleDescription>();
            Assert.Equal("Hunger", Text(simple, "_title"));

            // A tap on a backpack cell selects its item and describes it: a food by its own window.
            Get<AddItem>().Fire("WoodenSpear", 1);
            Get<AddItem>().Fire("FishFresh", 1);
            // Opens the backpack window so its cells exist in the scene.
            Get<Acme.Gui.Controllers.WindowsController>().Window<Survival.Windows.BackpackManager, string>().Fire("DragInventory");
            var backpack = _game.ResolveId<Containers.IStorage>("backpack");
            void Tap(string uid)
            {
                var cell = Object.FindObjectOfType<UIInventoryPanelExtendable>().GetComponentInChildren<UIDragContainerDisplay>()
                    .Cells[backpack.Cells.ToList().FindIndex(c => c.Contains(uid))];
                // The first click selects the cell's item, the second asks for its description.
                cell.OnPointerClick(null);
                cell.GetComponent<ItemObjectDescription>().OnPointerClick(null);
                EngineLoop.Step(2);
            }
            Tap("FishFresh");
            // Food gets its own FoodDescription window instead of an ItemDescription.
            Assert.Equal("Eat it raw or fry it on a campfire", Text(Object.FindObjectOfType<FoodDescription>(), "_text"));
            Tap("WoodenSpear");
            var described = Object.FindObjectOfType<ItemDescription>();
            Assert.Equal("WOODEN SPEAR", Text(described, "_title"));

            ((UISimpleButton)Field(typeof(ItemDescription), "_buttonClose").GetValue(described)).OnPointerClick(null);
            EngineLoop.Step(1);
            Assert.Null(Object.FindObjectOfType<ItemDescription>());
            NoErrors();
        }
    }
}
