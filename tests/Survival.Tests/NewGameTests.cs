/*
 * Checks what a first run of the game sets up, when the player's record reaches the data service,
 * and what a restart with fresh: false gives back. Each test starts the game through Engine.Start,
 * keeps the returned container in _game, and advances frames with EngineLoop.Step. It then reads
 * storages, scene objects and the stored PlayerJson through that container. A restart replaces
 * _game, so every lookup after it goes to the new run. Application.Quit ends a run before each
 * restart, and the later asserts depend on what was stored by then.
 */
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Construct.Model;
using Containers;
using Containers.Controllers;
using Quests;
using Save.Models;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.UIView;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>A new game from a fresh data folder, the autosave, and continuing from what it left.</summary>
    public class NewGameTests
    {
        /// <summary>
        /// Container of the running game. Every call to Start reassigns it, so anything resolved
        /// before a restart belongs to the old run.
        /// </summary>
        private DiContainer _game;

        /// <summary>
        /// With fresh true the game begins from an empty data folder. With false it keeps the
        /// folder and continues from what was stored there.
        /// </summary>
        private void Start(bool fresh = true) => _game = Engine.Start(fresh: fresh);

        /// <summary>A new player's first steps, as the tutorial asks: a touch of the move joystick (its Move step, 2 s on),
        /// then a swipe over the look touchpad that turns the view 18 deg (Movement's Look step); the first quest awakes 4 s later and shows its text.</summary>
        internal static void LookAround()
        {
            var hud = Object.FindObjectOfType<UIHudControlsPanel>();
            hud.MoveTouchpad.OnPointerDown(new PointerEventData(null));
            EngineLoop.Step(70);
            var swipe = new PointerEventData(null);
            hud.LookTouchpad.OnBeginDrag(swipe);
            // The pointer moves 3 units along x between OnBeginDrag and OnDrag, and that
            // difference is what the look touchpad turns the view by.
            swipe.position += new Vector2(3f, 0f);
            hud.LookTouchpad.OnDrag(swipe);
            EngineLoop.Step(2);
            hud.LookTouchpad.OnEndDrag(swipe);
            EngineLoop.Step(5 * 30);
        }

        /// <summary>
        /// Lists only the non-empty cells, in cell order, as the thing's uid followed by its
        /// quantity, separated by spaces. For example, a Wood cell of 4 and a Plastic cell of 2
        /// give "Wood4 Plastic2". A storage with nothing in it gives an empty string.
        /// </summary>
        private string Show(string storage) =>
            string.Join(" ", _game.ResolveId<IStorage>(storage).Cells.Where(c => !c.IsEmpty()).Select(c => c.Thing.Uid.Uid + c.Quantity));

        /// <summary>
        /// Reads the stored copy under "Player.Data", not the live player, so it shows only what
        /// has already been written.
        /// </summary>
        private PlayerJson Saved() => _game.Resolve<IDataService>().GetObject<PlayerJson>("Player.Data");

        [Fact]
        public void ANewPlayerStartsWithTheKitARaftDublonsAndTheTutorial()
        {
            Start();

            // Only the number of equipment cells is checked, not what they hold.
            Assert.Equal(4, _game.ResolveId<IStorage>("equipment").Length);
            Assert.Equal("Hook1 WoodenHammer1", Show("belt"));
            Assert.Equal("Wood4 Plastic2", Show("backpack"));
            var raft = Object.FindObjectsOfType<ConstructionInstance>().Where(c => c.Element == "ThatchFoundation").ToList();
            Assert.Equal(9, raft.Count);
            // Saved() is dereferenced right after start, so a stored player record must already
            // exist at this point, before any timed save.
            Assert.Equal(100, Saved().Dublon);
            Assert.False(Saved().IsDoneTutorial);
            LookAround();
            Assert.Contains(_game.Resolve<QuestManager>().Started, q => q.Uid == "Tutorial01");
            Assert.Contains(Object.FindObjectsOfType<Survival.Components.PickableComponent>(), p => p.Uid == "Barrel");
            // EngineLoop.Exceptions gathers errors thrown during the steps, so an empty list means
            // nothing failed.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheGameSavesEveryFifteenSecondsAndWhenTheSceneIsLeft()
        {
            Start();
            _game.Resolve<StackContainer>().Put(new ThingType("Rope"), 3);

            // After 14 * 30 = 420 steps the Rope must still be absent from every saved container's
            // C entries.
            EngineLoop.Step(14 * 30);
            Assert.DoesNotContain(Saved().Containers.SelectMany(c => c.C), c => c.U == "Rope");
            // After 60 more steps, 480 in all, the Rope with quantity 3 is in the store, written
            // without any explicit save call.
            EngineLoop.Step(2 * 30);
            Assert.Contains(Saved().Containers.SelectMany(c => c.C), c => c.U == "Rope" && c.Q == 3);

            _game.Resolve<StackContainer>().Put(new ThingType("Stone"), 2);
            // Loading another scene and stepping once is enough for the Stone, put in after the
            // last timed save, to be in the store.
            _game.Resolve<LoadLevelManager.LevelManager>().LoadScene("Map");
            EngineLoop.Step(1);
            var player = _game.Resolve<IDataService>().GetObject<PlayerJson>("Player.Data");
            Assert.Contains(player.Containers.SelectMany(c => c.C), c => c.U == "Stone" && c.Q == 2);
        }

        [Fact]
        public void ContinuingGivesBackPositionStatusesInventoryRaftAndQuests()
        {
            Start();
            LookAround();
            _game.Resolve<StackContainer>().Put(new ThingType("Rope"), 3);
            // After the restart only x and z are compared, so the height the game gives the player
            // afterwards does not matter.
            Object.FindObjectOfType<Movement>().transform.position = new Vector3(2f, 1f, 3f);
            var hunger = _game.Resolve<System.Collections.Generic.List<Status>>().First(s => s.Uid == "Hunger");
            hunger.SetValue(40);
            Application.Quit();

            Start(fresh: false);

            // The restored backpack keeps the starting items first and the Rope after them.
            Assert.Equal("Wood4 Plastic2 Rope3", Show("backpack"));
            var position = Object.FindObjectOfType<Movement>().transform.position;
            Assert.Equal((2f, 3f), (position.x, position.z));
            Assert.Equal(40, _game.Resolve<System.Collections.Generic.List<Status>>().First(s => s.Uid == "Hunger").Value);
            Assert.Equal(9, Object.FindObjectsOfType<ConstructionInstance>().Count(c => c.Element == "ThatchFoundation"));
            Assert.Contains(_game.Resolve<QuestManager>().Started, q => q.Uid == "Tutorial01");
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void APlayerSavedAsDeadGoesToTheGameOverScene()
        {
            Start();
            // The flag is set on the live player record, and it has to reach the store by the quit
            // for the restart to see it.
            var player = _game.Resolve<PlayerManager>().GetPlayerJson();
            player.IsDie = true;
            Application.Quit();

            Start(fresh: false);
            // One step after continuing lets the game act on the stored IsDie before the active
            // scene is checked.
            EngineLoop.Step(1);

            Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
        }
    }
}
