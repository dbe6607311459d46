/*
 * Checks that islands are generated, saved and reloaded, that travel by boat works from the raft,
 * and what a visit to an island does, all through the engine's test harness. Each test starts a
 * game container, drives it by clicking buttons found by name and by tapping HUD markers through
 * the marker view's private panel dictionary, and advances EngineLoop by set frame counts before
 * checking views, saved data and the active scene. Saved reads the models back from the data
 * service, so assertions see what a reload would see. Visit edits the first saved model, writes it
 * back, marks it current and loads its scene, so the island scene starts from the arranged data.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Construct;
using Construct.Model;
using DefaultNamespace.Survival.Islands;
using DefaultNamespace.Survival.Islands.View.Windows.View;
using Markers;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views.UIView;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>Islands: made and kept, travel from the raft, and the visit.</summary>
    public class IslandTests
    {
        /// <summary>
        /// Steps three frames after the start so that installers and start-up code have run before
        /// a test resolves anything from the container.
        /// </summary>
        private static DiContainer Game() => Engine.Start(frames: 3);

        /// <summary>
        /// Reads the persisted list under the generator's save key rather than the managers, so a
        /// test checks what was written, not what is held in memory.
        /// </summary>
        private static List<IslandModel> Saved(DiContainer c) =>
            c.Resolve<IDataService>().GetObject<IslandsGenerator.IslandModels>(IslandsGenerator.ISLANDS_SAVE_KEY).Models;

        private static void Click(Component view, string button)
        {
            // Searches inactive children too, because a button may sit under a hidden object;
            // First throws if no button has that name. The null event stands for the pointer data,
            // and the one frame lets handlers that react on the next update run.
            view.GetComponentsInChildren<UISimpleButton>(true).First(b => b.name == button).OnPointerClick(null);
            EngineLoop.Step(1);
        }

        /// <summary>Taps the HUD marker of the given uid.</summary>
        private static void Tap(DiContainer c, string uid)
        {
            var view = c.Resolve<UIHudMarkerView>();
            // The view keeps its panels in a private field keyed by marker uid, read here by
            // reflection; if that field is not found, GetField returns null and the GetValue call
            // throws.
            var panels = (Dictionary<string, UIMarkerPanel>)typeof(UIHudMarkerView)
                .GetField("_objects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
            // The indexer throws when the uid has no panel, which happens when that marker was
            // never listened for.
            panels[uid].GetComponent<UISimpleButton>().OnPointerClick(null);
            EngineLoop.Step(1);
        }

        /// <summary>The raft's islands once the tutorial is done (their markers show from then on).</summary>
        private static List<IslandManager> Islands(DiContainer c)
        {
            c.Resolve<TutorialDone>().Fire();
            // One frame lets the HUD build the island markers before the islands are returned, so
            // Tap can find their panels.
            EngineLoop.Step(1);
            return c.Resolve<IslandsGenerator>().GetIslands();
        }

        /// <summary>Arranges the first saved island, makes it the current one and loads its scene, as arriving there does.</summary>
        private static DiContainer Visit(DiContainer c, System.Action<IslandModel> arrange, out IslandModel island)
        {
            var data = c.Resolve<IDataService>();
            var saved = data.GetObject<IslandsGenerator.IslandModels>(IslandsGenerator.ISLANDS_SAVE_KEY);
            island = saved.Models[0];
            // The callback edits the model inside the saved list, so writing that list back on the
            // next line stores the change.
            arrange(island);
            data.SetObject(IslandsGenerator.ISLANDS_SAVE_KEY, saved);
            // Storing the island's id as current makes the loaded scene treat this island as the
            // one arrived at.
            data.SetString(IslandManager.CURRENT_SAVE_KEY, island.id);
            // Returns the container of the newly loaded island scene; the caller's old container
            // belongs to the scene that was left.
            return Engine.Load(island.SceneForStart, 3);
        }

        [Fact]
        public void ThreeIslandsAreMadeSavedAndKeptOnTheNextLoad()
        {
            var c = Game();
            var made = c.Resolve<IslandsGenerator>().GetIslands().Select(i => i.GetModel()).ToList();
            Assert.Equal(3, made.Count);
            Assert.All(made, m => Assert.True(m.Available));
            // Positions must match in order, so the saved list keeps the generated islands in the
            // same sequence.
            Assert.Equal(made.Select(m => m.Position), Saved(c).Select(m => m.Position));

            // Reloading the Game scene must bring back the same islands: the same positions and,
            // in the save, the same container counts.
            c = Engine.Load("Game", 3);
            Assert.Equal(made.Select(m => m.Position), c.Resolve<IslandsGenerator>().GetIslands().Select(i => i.GetModel().Position));
            Assert.Equal(made.Select(m => m.Containers.Count), Saved(c).Select(m => m.Containers.Count));
        }

        [Fact]
        public void WithoutABoatTheNoBoatWindowOpensAndItsBuildOpensCrafting()
        {
            var c = Game();
            // No boat has been built here, so tapping the marker opens the no-boat window rather
            // than the swim window.
            var island = Islands(c)[0];
            Tap(c, island.GetModel().id);

            var window = c.Resolve<NoBoatWindow>();
            Assert.True(window.gameObject.activeSelf);
            // The window title is the localized island name looked up by its start scene in the
            // "Islands" table and shown in upper case.
            var name = c.Resolve<Acme.Localization.Controllers.LocalizationManager>().Get("Islands", island.GetModel().SceneForStart);
            Assert.Contains(window.GetComponentsInChildren<Text>(true), t => t.text == name.ToUpper());

            // On this window "ok" is the build action: it closes the window and opens crafting so
            // a boat can be made.
            Click(window, "ok");
            Assert.False(window.gameObject.activeSelf);
            Assert.True(c.Resolve<Survival.Views.UICraftingView>().gameObject.activeSelf);
        }

        [Fact]
        public void WithABoatSwimmingMovesTheBoatAndLoadsTheIslandScene()
        {
            var c = Game();
            var island = Islands(c)[1];
            // A boat built on the ground three units ahead is what makes the tap open the swim
            // window instead.
            c.Resolve<Builder>().Create(c.Resolve<Constructions>().Find("Boat"), Air.Ground, new Vector3(0, 0, 3), Quaternion.identity);
            Tap(c, island.GetModel().id);

            var window = c.Resolve<SwimToIslandWindow>();
            Assert.True(window.gameObject.activeSelf);
            // The distance text begins with the distance to two decimals; a distance of 12.5 shows
            // as "12.50".
            Assert.Contains(window.GetComponentsInChildren<Text>(true), t => t.text.StartsWith(island.GetModel().Distance.ToString("F2")));
            Click(window, "ok");
            // Sixty frames give the swim time to start and the boat to become active; thirty more
            // frames must bring it closer to the island than it was.
            EngineLoop.Step(60);
            var boat = c.Resolve<DefaultNamespace.Survival.Islands.View.Boat>();
            Assert.True(boat.gameObject.activeSelf);
            var start = boat.transform.position;
            EngineLoop.Step(30);
            Assert.True((boat.transform.position - island.GetModel().Position).magnitude < (start - island.GetModel().Position).magnitude);

            // The "video" button on the swim window finishes the trip; forty frames let the island
            // scene load.
            Click(c.Resolve<SwimIslandWindow>(), "video");
            EngineLoop.Step(40);
            Assert.Equal(island.GetModel().SceneForStart, SceneManager.GetActiveScene().name);
            Assert.Equal(island.GetModel().id, c.Resolve<IDataService>().GetString(IslandManager.CURRENT_SAVE_KEY));
            // Enemy containers are left out of the count, so the visible loot matches the island
            // model's container list one to one.
            Assert.Equal(island.GetModel().Containers.Count, Object.FindObjectsOfType<DropContainerComponent>()
                .Count(l => l.Type != DropContainerManager.Container.ContainerType.Enemy));
        }

        [Fact]
        public void ALockedIslandShowsItsTimerAndUnlocksByVideo()
        {
            var c = Game();
            var data = c.Resolve<IDataService>();
            var saved = data.GetObject<IslandsGenerator.IslandModels>(IslandsGenerator.ISLANDS_SAVE_KEY);
            // Removing the third saved model leaves an island the reload must supply again, and
            // the asserts expect that island to be locked behind a timer.
            saved.Models.RemoveAt(2);
            data.SetObject(IslandsGenerator.ISLANDS_SAVE_KEY, saved);
            // Marking the tutorial done and saving it lets the markers show after the reload
            // without firing the signal.
            c.Resolve<PlayerManager>().GetPlayerJson().IsDoneTutorial = true;
            c.Resolve<PlayerManager>().Save();

            c = Engine.Load("Game", 3);
            var locked = c.Resolve<IslandsGenerator>().GetIslands()[2].GetModel();
            Assert.False(locked.Available);
            Assert.NotEqual(0, locked.TimerId);
            c.Resolve<Builder>().Create(c.Resolve<Constructions>().Find("Boat"), Air.Ground, new Vector3(0, 0, 3), Quaternion.identity);
            Tap(c, locked.id);
            var window = c.Resolve<SwimToIslandWindow>();
            // The timer reads one hour, or 00:59 and some seconds if a second has already passed.
            Assert.Contains(window.GetComponentsInChildren<Text>(true), t => t.text.StartsWith("00:59:") || t.text == "01:00:00");

            // Here "ok" unlocks by video; the same model object is checked, so the unlock changes
            // it in place and clears its timer id to zero.
            Click(window, "ok");
            Assert.True(locked.Available);
            Assert.Equal(0, locked.TimerId);
        }

        [Fact]
        public void TheVisitedIslandPlacesItsLootAndEnemiesAndTheRaftPopupGoesBackWithTheLoot()
        {
            // The island gets two containers loaded from Resources by name before its scene is
            // loaded.
            var c = Visit(Game(), i => i.Containers = new[] { "LootBox", "LootChest" }.Select(name =>
                new DropContainersForIsland { Container = Resources.Load<DropContainerComponent>(name) }).ToList(), out var island);
            var places = Object.FindObjectOfType<EnvironmentModel>();
            var all = Object.FindObjectsOfType<DropContainerComponent>();
            var loot = all.Where(l => l.Type != DropContainerManager.Container.ContainerType.Enemy).ToArray();
            Assert.Equal(island.Containers.Count, loot.Length);
            // Every loot container must stand exactly on one of the environment's drop places,
            // indices 0 up to the place count minus one.
            Assert.All(loot, l => Assert.Contains(Enumerable.Range(0, places.GetMaxDropPlaces()), p => places.GetPlaceForDropContainer(p).position == l.transform.position));
            // Before the tutorial is done only the island's first enemy stands.
            Assert.Equal(1, all.Count(l => l.Uid == "Zombie"));

            var box = loot.First(l => l.Type == DropContainerManager.Container.ContainerType.StorageOpen);
            // The box's marker is keyed by its game object's instance id as a string.
            Tap(c, box.gameObject.GetInstanceID().ToString());
            // Opening the box removes it from the saved model at once, so it does not come back on
            // a later visit.
            Assert.Equal(island.Containers.Count - 1, Saved(c)[0].Containers.Count);
            // The items are read before taking all, since taking empties the container.
            var items = c.Resolve<DropContainerManager>().Current.ItemsToDrop.Cells.Select(cell => (cell.Thing.Uid, cell.Quantity)).ToList();
            Click(c.Resolve<Survival.Views.UIPanels.UIDropContainerPanel>(), "onTakeAll");
            // Closing the double-reward view gives the items once, without the video.
            Click(c.Resolve<UIDoubleRewardView>(), "closeButtons");

            var player = Object.FindObjectOfType<Survival.Views.Movement>();
            // Placing the player on the exit and stepping two frames lets its trigger open the
            // back-to-raft popup.
            player.transform.position = Object.FindObjectOfType<ExitFromScene>().transform.position;
            EngineLoop.Step(2);
            Click(c.Resolve<UIBackToRaftPopup>(), "ok");
            EngineLoop.Step(3);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // After the scene change the container must be taken from the new scene's context.
            c = Object.FindObjectOfType<SceneContext>().Container;
            // At least, not exactly: the backpack may already hold some of these items.
            Assert.All(items, i => Assert.True(c.Resolve<Containers.Controllers.StackContainer>().Count(i.Uid) >= i.Quantity));
        }

        [Fact]
        public void ASoldierOnTheIslandSeesThePlayerWhoComesNearWalksToHimAndHurtsHim()
        {
            var c = Game();
            // Only soldiers are kept, so the visited island places a single enemy of that kind.
            var soldiers = c.Resolve<IslandsEnvironmentObjects>().GetAvailableEnemies().Where(e => e.Uid == "ZombieSoldier").ToList();
            c = Visit(c, i => i.Enemies = soldiers, out _);
            // Single throws unless exactly one enemy manager has the soldier uid.
            var soldier = c.Resolve<DefaultNamespace.Survival.Ai.Enemy.EnemyFabric>().GetManagers().Values
                .Single(m => m.GetTruncateUid == "ZombieSoldier").GetObject.transform;
            var start = soldier.position;
            var health = c.Resolve<Survival.Models.PlayerStatus>().Health;
            var before = health.Value;
            var hits = new List<string>();
            // Records the kind of each damage dealt, so the soldier's hit can be told apart from
            // other damage.
            c.Resolve<Damage>().Listen((kind, amount) => hits.Add(kind));
            EngineLoop.Step(30);
            Assert.Equal(start, soldier.position); // the player, far off on landing, is not seen

            var player = c.Resolve<Survival.Views.Movement>();
            // Six units off on x and one up brings the player within the soldier's sight; fifteen
            // seconds at thirty frames give it time to walk over and strike.
            player.SetPosition(start + new Vector3(-6f, 1f, 0f));
            EngineLoop.Step(30 * 15);
            Assert.True((soldier.position - player.transform.position).magnitude < 2f);
            Assert.Contains("Zombie", hits);
            Assert.True(health.Value < before);
        }
    }
}
