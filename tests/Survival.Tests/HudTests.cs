/*
 * Drives the Game scene's HUD as a player would. Each test calls StartGame, then either holds a
 * tool or spawns debris in front of the camera. It presses HUD buttons through their pointer
 * handlers and advances frames with EngineLoop.Step before checking the inventory, windows,
 * messages, statistics and spawner state. Every service comes from the current SceneContext's
 * Zenject container through R, so lookups made after StartGame resolve against the scene it
 * started.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Controllers;
using Containers.Controllers;
using Statistics;
using Survival.Activities;
using Survival.Components;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Signals;
using Survival.Views;
using Survival.Views.UIView;
using Survival.Widgets.UI.Button;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>The HUD's controls and the action button's activities in the Game scene: debris, hook, fishing.</summary>
    public class HudTests
    {
        /// <summary>
        /// Resolves from the first SceneContext found at the moment of the call, so it relies on
        /// StartGame having loaded a scene that has one.
        /// </summary>
        private static T R<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        private static void StartGame()
        {
            // Engine.Start returns the game's container; the backpack storage, resolved by its id,
            // is emptied so counts asserted later come only from what the test adds.
            Engine.Start().ResolveId<Containers.IStorage>("backpack").Clear();
        }

        /// <summary>
        /// Searches inactive children too (the true argument), so a hidden button such as the bonus
        /// can be found before it shows; Single throws if no button or more than one has the name.
        /// </summary>
        private static UIAudioButton Button(string name) => Object.FindObjectOfType<UIHudControlsPanel>()
            .GetComponentsInChildren<UIAudioButton>(true).Single(b => b.name == name);

        /// <summary>
        /// Sends only the press, with fresh event data; holding for some frames before OnPointerUp
        /// is how the hook tests charge a throw.
        /// </summary>
        private static void Down(UIAudioButton button) => button.OnPointerDown(new PointerEventData(EventSystem.current));

        private static void Tap(UIAudioButton button)
        {
            Down(button);
            // The release follows the press in the same frame, and its handler is given null
            // instead of event data.
            button.OnPointerUp(null);
        }

        /// <summary>A piece of debris of the kind, spawned as the spawner does and put at the point.</summary>
        private static PickableComponent Debris(string uid, Vector3 at)
        {
            // The last active pickable with the uid is taken as the new piece; inactive ones are
            // skipped because picked-up debris is left inactive, as the tests' activeSelf checks
            // show.
            R<TestSpawnPickable>().Fire(uid);
            var debris = Object.FindObjectsOfType<PickableComponent>().Last(p => p.Uid == uid && p.gameObject.activeSelf);
            debris.transform.position = at;
            return debris;
        }

        private static Transform Eye => Camera.main.transform;

        /// <summary>The player looks down at the sea just in front: the point a metre and a half ahead.</summary>
        private static Vector3 LookDown()
        {
            // The view is turned before the point is read, so Eye.forward already points down and
            // the target lies 1.5 units along it.
            R<Survival.Views.Movement>().Pitch(-40f, 90f);
            return Eye.position + Eye.forward * 1.5f;
        }

        private static StackContainer Inventory => R<StackContainer>();

        private static void Hold(ThingType tool)
        {
            // The tool has to be in the container before it can be selected; the selection is what
            // the action button then uses.
            Inventory.Put(tool);
            Inventory.Select(tool);
        }

        private static List<string> Messages()
        {
            var messages = new List<string>();
            // Only messages raised after this call are collected, and the returned list keeps
            // filling as the signal fires.
            R<EventMessage>().Listen((message, type) => messages.Add(message));
            return messages;
        }

        [Fact]
        public void ActionButtonRunsTheHighestActivityPickingUpDebrisInFrontRatherThanThrowingTheHook()
        {
            StartGame();
            Hold(new ThingType("Hook"));
            var debris = Debris("Planks", LookDown());
            // One frame lets the scene take in the placed debris before the button is pressed.
            EngineLoop.Step(1);

            Tap(Button("actionButton"));
            EngineLoop.Step(1);

            Assert.False(debris.gameObject.activeSelf);
            // The wood yield is random, so only the range 1 to 2 is checked.
            Assert.InRange(Inventory.Count(new ThingType("Wood")), 1, 2);
            Assert.True(R<StatisticsManager>().Get("resource.collected.all") >= 1);
            // The hook is found even while inactive, and it must not be flying after the tap.
            Assert.False(Object.FindObjectOfType<HookDrawer>(true).Flying);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void DebrisThatRollsMoreItemsThanItListsGivesTheItemsItLists()
        {
            StartGame();
            // The Planks kind is cast to its random model so its common roll can be fixed at two
            // items.
            var planks = (Models.PickableRandom)R<PickablesManager>().Get("Planks");
            planks.MinCommon = planks.MaxCommon = 2; // it lists wood alone
            var debris = Debris("Planks", LookDown());
            EngineLoop.Step(1);

            // Tap and frame run on a task with a five-second limit, so a roll that never ends
            // fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => { Tap(Button("actionButton")); EngineLoop.Step(1); }).Wait(5000)); // the roll ends
            Assert.False(debris.gameObject.activeSelf);
            Assert.InRange(Inventory.Count(new ThingType("Wood")), 1, 2);
        }

        [Fact]
        public void PickingUpWithAFullBackpackSaysSo()
        {
            StartGame();
            // Stone goes in 20 at a time until Put returns false, which leaves the backpack with
            // no room.
            while (Inventory.Put(new ThingType("Stone"), 20)) { }
            var messages = Messages();
            Debris("Leaves", LookDown());
            EngineLoop.Step(1);

            Tap(Button("actionButton"));

            Assert.Contains("BackpackNotEnoughSpace", messages);
            // The refused pickup adds no leaves at all.
            Assert.Equal(0, Inventory.Count(new ThingType("Leaf")));
        }

        [Fact]
        public void TheConsoleShowsEveryItemOfPickupsInQuickSuccession()
        {
            StartGame();
            var at = LookDown();
            // Both pieces sit at the same point, so each of the two taps finds one in front of the
            // player.
            Debris("Leaves", at);
            Debris("Barrel", at);
            EngineLoop.Step(1);

            Tap(Button("actionButton"));
            EngineLoop.Step(1);
            Tap(Button("actionButton"));
            // Ten frames give the console time to show every line.
            EngineLoop.Step(10);

            // Only cloned elements are read, which leaves out the element the rows are made from.
            var shown = Object.FindObjectOfType<UIConsoleView>().GetComponentsInChildren<UIConsoleElementComponent>()
                .Where(e => e.name.EndsWith("(Clone)")).Select(e => e.GetComponentInChildren<Text>().text);
            // Counts are random, so the expected lines are built from the inventory totals, e.g.
            // "+3 Leaf"; sorting by the name after the space makes the order of arrival
            // irrelevant.
            Assert.Equal(new[] { "Leaf", "Plastic", "Rope" }.Select(uid => $"+{Inventory.Count(new ThingType(uid))} {uid}"),
                shown.OrderBy(text => text.Split(' ')[1]));
        }

        [Fact]
        public void HudButtonsOpenTheirWindows()
        {
            StartGame();
            var windows = R<WindowsController>();
            // Window counts are checked against this starting number rather than a fixed one.
            var open = windows.OpenWindows();

            // Back (Escape) asks whether to leave the game.
            Input.KeyUp = KeyCode.Escape;
            EngineLoop.Step(1);
            // The key is cleared after one frame so the next frames do not read Escape again.
            Input.KeyUp = KeyCode.None;
            Assert.Equal(open + 1, windows.OpenWindows());
            R<Acme.Gui.Signals.OnBack>().Fire();
            // Back closes the confirmation; twenty frames let the window finish closing before the
            // next check.
            EngineLoop.Step(20);

            // Each of these buttons must open exactly one window, which back closes again.
            foreach (var name in new[] { "backpackButton", "craftingButton", "pauseButton" })
            {
                Tap(Button(name));
                EngineLoop.Step(1);
                Assert.Equal(open + 1, windows.OpenWindows());
                R<Acme.Gui.Signals.OnBack>().Fire();
                EngineLoop.Step(20);
                Assert.Equal(open, windows.OpenWindows());
            }

            // With the pause window open one back press closes it only.
            Tap(Button("pauseButton"));
            EngineLoop.Step(1);
            Input.KeyUp = KeyCode.Escape;
            EngineLoop.Step(1);
            Input.KeyUp = KeyCode.None;
            // One back press with the pause window open returns the count to the start, so no
            // leave-game confirmation opens in its place.
            Assert.Equal(open, windows.OpenWindows());

            // The map waits for the tutorial's twentieth quest.
            Tap(Button("mapButton"));
            EngineLoop.Step(1);
            // The map button does not switch scenes.
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void DublonChestPickedUpLightsTheBonusWhichPaysByVideoAndNotWithoutConnection()
        {
            StartGame();
            var player = R<SaveGameManager>().GetPlayer();
            // The dublon count before the chest, against which each payment is measured.
            var dublons = player.Dublon;
            var bonus = Button("buttonDubli");
            Assert.False(bonus.gameObject.activeSelf);
            Debris("Dublon", LookDown());
            EngineLoop.Step(1);

            Tap(Button("actionButton"));
            Assert.True(bonus.gameObject.activeSelf);
            // The spawner records the chest's uid among its special items while the bonus is lit.
            Assert.Contains("Dublon", R<PickableSpawner>().SpecialItems);

            Application.internetReachability = NetworkReachability.NotReachable;
            // With no network reachable, tapping the bonus pays nothing.
            Tap(bonus);
            Assert.Equal(dublons, player.Dublon);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Tap(bonus);
            // With a local network the tap pays 150 dublons, hides the button and clears the
            // special items.
            Assert.Equal(dublons + 150, player.Dublon);
            Assert.False(bonus.gameObject.activeSelf);
            Assert.Empty(R<PickableSpawner>().SpecialItems);
        }

        [Fact]
        public void DebrisSpawnsUpstreamAndDrifts()
        {
            StartGame();
            // 330 frames pass before any debris is expected to exist.
            EngineLoop.Step(330);
            var debris = Object.FindObjectsOfType<PickableComponent>().Where(p => p.gameObject.activeSelf).ToList();
            Assert.NotEmpty(debris);

            var z = debris[0].transform.position.z;
            EngineLoop.Step(30);
            // After 30 more frames the first piece must have moved more than half a unit toward
            // negative z.
            Assert.True(debris[0].transform.position.z < z - 0.5f);
        }

        [Fact]
        public void HookPullsInTheDebrisItLandsOnAndAMissSaysSo()
        {
            StartGame();
            Hold(new ThingType("Hook"));
            var hook = Object.FindObjectOfType<HookDrawer>(true);
            var messages = Messages();
            EngineLoop.Step(1);

            // Held a second the throw has full force; it lands in the sea some metres ahead with nothing on it.
            Down(Button("actionButton"));
            // Forty frames of holding charge the throw before the release.
            EngineLoop.Step(40);
            Button("actionButton").OnPointerUp(null);
            // 120 frames cover the flight and the landing of the first throw.
            EngineLoop.Step(120);
            Assert.Contains("HookingNotSucces", messages);
            Assert.Equal(0, Inventory.Count(new ThingType("Wood")));

            Down(Button("actionButton"));
            EngineLoop.Step(40);
            Button("actionButton").OnPointerUp(null);
            // The wait lasts while the hook flies, at most 60 frames, so the check below happens
            // after it lands.
            for (var i = 0; i < 60 && hook.Flying; i++) EngineLoop.Step(1);
            Assert.True(hook.gameObject.activeSelf);
            Assert.True(hook.transform.position.z > 3f);
            // The debris is placed where the hook came down so the hook has something to pull in.
            var debris = Debris("Planks", hook.transform.position);
            for (var i = 0; i < 120; i++) // pulled in, the debris keeps to the hook
            {
                EngineLoop.Step(1);
                // Only while the debris is parented to the hook is its local height held within
                // 0.05 of the hook.
                if (debris.transform.parent == hook.transform) Assert.InRange(debris.transform.localPosition.y, -0.05f, 0.05f);
            }

            Assert.InRange(Inventory.Count(new ThingType("Wood")), 1, 2);
            // After the catch the hook is put away, and wood has entered the inventory.
            Assert.False(hook.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void FishingCatchesOnlyWhenTheBobberIsTappedInTime()
        {
            StartGame();
            Hold(new ThingType("Fishingrod"));
            var fishing = R<Fishing>();
            var fish = new ThingType("FishFresh");
            EngineLoop.Step(1);

            // Cast; a second later the bobber is on the water, still too early to tap.
            Tap(Button("actionButton"));
            // Thirty frames after the cast, fishing is in use but Check is still false.
            EngineLoop.Step(30);
            Assert.True(fishing.IsUse());
            Assert.False(fishing.Check());
            Tap(Button("actionButton"));
            EngineLoop.Step(1);
            Assert.Equal(0, Inventory.Count(fish));
            // A tap before Check turns true ends fishing without a fish.
            Assert.False(fishing.IsUse());

            // Cast again and tapped when the bobber says so.
            Tap(Button("actionButton"));
            // Frames run, at most 200, until the bobber reports a bite.
            for (var i = 0; i < 200 && !fishing.Check(); i++) EngineLoop.Step(1);
            Assert.True(fishing.Check());
            Tap(Button("actionButton"));
            EngineLoop.Step(1);
            Assert.Equal(1, Inventory.Count(fish));
            Assert.Empty(EngineLoop.Exceptions);

            // Cast once more; the bobber, put away while it waits to shrink again, stays still.
            var touch = Object.FindObjectOfType<UIFishingBobber>(true).transform.Find("uiSprite");
            Tap(Button("actionButton"));
            // Waits until the scale leaves one, that is, until shrinking has begun.
            for (var i = 0; i < 200 && touch.localScale == Vector3.one; i++) EngineLoop.Step(1);
            var scale = Vector3.zero;
            // Steps until the scale is the same on two frames in a row, i.e. shrinking has paused.
            for (var i = 0; i < 200 && touch.localScale != scale; i++)
            {
                scale = touch.localScale;
                EngineLoop.Step(1);
            }
            Tap(Button("actionButton"));
            EngineLoop.Step(90);
            // Ninety frames after the tap the sprite is hidden and its scale is back to one.
            Assert.False(touch.gameObject.activeSelf);
            Assert.Equal(Vector3.one, touch.localScale);
        }
    }
}
