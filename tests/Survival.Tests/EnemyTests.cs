/*
 * Plays the Game scene through the engine loop and checks enemy behaviour by its visible effects.
 * It covers the shark's circling, its raft attack and retreat, bites on a swimming player, spear
 * hits and loot, the raid timetable with its zombies, and which targets DamageManager accepts.
 * Each test starts from a fresh data folder through Engine.Start, then moves time on with fixed
 * frame counts or with Until, which polls a condition once per frame. Firing statistics signals on
 * the scene container puts the game into the state a test needs. Listeners on EventMessage, Damage
 * and PlayerLookAt record what the game reports.
 */
using System.Collections.Generic;
using System.Linq;
using Construct.Model;
using Containers.Controllers;
using DamageSystem;
using DefaultNamespace.Survival.Ai.Enemy;
using EnemyNotificationSystem.Static;
using Host;
using Statistics;
using Statistics.Signals;
using Survival.Ai.Vehicles;
using Survival.Components;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.DamageViews;
using Survival.Views.EventsMessage;
using Survival.Views.UIView;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>Enemies and fighting in the Game scene: the shark, the raids, damage both ways, death with loot.</summary>
    public class EnemyTests
    {
        /// <summary>
        /// Engine.Start with its defaults: a fresh data folder, the Game scene and two frames run,
        /// returning the SceneContext's container.
        /// </summary>
        private static DiContainer Game() => Engine.Start();

        /// <summary>
        /// Single throws unless exactly one manager has the truncated uid "Shark", so every caller
        /// also checks that there is one shark.
        /// </summary>
        private static BaseEnemyManager Shark(DiContainer c) =>
            c.Resolve<EnemyFabric>().GetManagers().Values.Single(m => m.GetTruncateUid == "Shark");

        /// <summary>Steps frames (doing each's action) until the condition holds or the seconds of game time have passed.</summary>
        private static bool Until(System.Func<bool> condition, float seconds, System.Action each = null)
        {
            // The budget is counted in game time, not frames. Raising Time.timeScale, as the raid
            // test does, covers the same seconds in fewer frames.
            for (var end = Time.time + seconds; Time.time < end; EngineLoop.Step(1))
            {
                // The condition is checked before each step, and the check after the loop catches
                // a condition that became true on the last step.
                if (condition()) return true;
                each?.Invoke();
            }
            return condition();
        }

        [Fact]
        public void SharkIsCreatedAtTheStartAndCirclesTheRaftUnderWater()
        {
            var c = Game();
            var shark = Shark(c).GetObject.transform;
            var radius = c.Resolve<Builder>().GetRecommenedDistance();
            // 600 frames to let the shark settle; going by the raid test's ten seconds a frame at
            // scale 300, that is twenty seconds.
            EngineLoop.Step(30 * 20);
            var start = shark.position;
            EngineLoop.Step(30 * 5);

            Assert.NotEqual(start, shark.position);
            Assert.True(shark.position.y < 0f);
            // Distance is measured in the horizontal xz plane from the origin and must lie between
            // 90% of the builder's recommended distance and half a unit beyond it.
            Assert.InRange(new Vector2(shark.position.x, shark.position.z).magnitude, radius * 0.9f, radius + 0.5f);
        }

        [Fact]
        public void SharkAttackBreaksARaftBlockShowsItAndTheNotificationLooksAtIt()
        {
            var c = Game();
            var messages = new List<string>();
            c.Resolve<EventMessage>().Listen((uid, type) => messages.Add(uid + "." + type));
            // Raft blocks are counted before the attack; exactly one fewer is expected once it has
            // run.
            var blocks = Object.FindObjectsOfType<ConstructionInstance>().Length;
            c.Resolve<StatisticsInc>().Fire("shark.event"); // not the first attack: this one breaks
            c.Resolve<StatisticsAdd>().Fire("player.get.spear", 1d); // the new player took the spear

            // Up to 60 s of game time for the attack to begin.
            Assert.True(Until(() => messages.Contains("SharkAttack.Start"), 60f));
            var ens = Object.FindObjectOfType<UIStaticENSPanel>();
            Assert.True(ens.IsActive);
            var looks = new List<Vector3>();
            c.Resolve<PlayerLookAt>().Listen((at, time) => looks.Add(at));
            // A click with null event data on the notification's button must fire PlayerLookAt
            // exactly once, aimed at the shark's current position.
            ens.GetComponentInChildren<UISimpleButton>().OnPointerClick(null);
            Assert.Equal(Shark(c).GetObject.transform.position, looks.Single());

            Assert.True(Until(() => messages.Contains("SharkDestroy.Timer"), 30f));
            // Once the destroy timer message has arrived, one block is gone, the message text is
            // shown and shark.destroyBuild is counted once.
            Assert.Equal(blocks - 1, Object.FindObjectsOfType<ConstructionInstance>().Length);
            Assert.Contains(Object.FindObjectOfType<EventsMessageView>().GetComponentsInChildren<Text>(true),
                t => t.enabled && t.text == "The shark destroyed a part of the raft");
            Assert.Equal(1, c.Resolve<StatisticsManager>().GetLocalEntry("shark.destroyBuild").Total);
        }

        [Fact]
        public void AWoundedSharkSailsAwayFromItsRaftAttackAndTheNotificationHides()
        {
            var c = Game();
            var messages = new List<string>();
            c.Resolve<EventMessage>().Listen((uid, type) => messages.Add(uid + "." + type));
            c.Resolve<StatisticsInc>().Fire("shark.event");
            c.Resolve<StatisticsAdd>().Fire("player.get.spear", 1d);
            Assert.True(Until(() => messages.Contains("SharkAttack.Start"), 60f));
            // Blocks are counted only after the attack has started, so the count compares the raft
            // before and after the shark is wounded.
            var blocks = Object.FindObjectsOfType<ConstructionInstance>().Length;

            // After 25 damage and 750 frames the attack has finished and SailAway is counted once.
            // No block is lost, and the panel, searched including inactive objects, is hidden.
            c.Resolve<DamageManager>().DoDamage(Shark(c).GetObject, 25f);
            EngineLoop.Step(30 * 25);
            Assert.Contains("SharkAttack.Finish", messages);
            Assert.Equal(1, c.Resolve<StatisticsManager>().GetLocalEntry("Shark.SailAway").Total);
            Assert.Equal(blocks, Object.FindObjectsOfType<ConstructionInstance>().Length);
            Assert.False(Object.FindObjectOfType<UIStaticENSPanel>(true).IsActive);
        }

        [Fact]
        public void SharkBitesASwimmingPlayerWhoLosesHealthAndSeesTheFlash()
        {
            var c = Game();
            c.Resolve<TutorialDone>().Fire();
            var player = c.Resolve<Movement>();
            var health = c.Resolve<PlayerStatus>().Health;
            var before = health.Value;
            var bites = new List<string>();
            c.Resolve<Damage>().Listen((kind, amount) => bites.Add(kind));
            // Damage reports each hit's kind; the test waits up to 60 s for a "Shark" kind.
            player.SetPosition(new Vector3(8f, 1f, 0f)); // beside the raft: the player falls into the sea

            Assert.True(Until(() => bites.Contains("Shark"), 60f));
            Assert.True(health.Value < before);
            Assert.True(Object.FindObjectOfType<DamageScreenView>().Strength > 0f);
            // The shark manager's saved data must record exactly one bite.
            Assert.Equal(1, c.Resolve<Survival.Ai.Shark.SharkManager>().GetJson().BitesCount);
        }

        [Fact]
        public void SpearHitsLowerTheSharksHealthBarAndItsDeathLeavesALootContainer()
        {
            var c = Game();
            var shark = Shark(c).GetObject;
            var spear = new ThingType("WoodenSpear");
            // The spear goes into the player's stack container and is selected, so the action
            // button acts with it.
            c.Resolve<StackContainer>().Put(spear);
            c.Resolve<StackContainer>().Select(spear);
            // Searches inactive children too; Single throws unless exactly one button is named
            // actionButton.
            var action = Object.FindObjectOfType<UIHudControlsPanel>().GetComponentsInChildren<UIAudioButton>(true)
                .Single(b => b.name == "actionButton");
            var eye = Camera.main.transform;
            // One frame passes after the move so the new position is in place before the button is
            // pressed.
            shark.transform.position = eye.position + eye.forward * 2f; // the shark comes up in front
            EngineLoop.Step(1);
            // A press with event data and a release with null event data, then 8 frames for the
            // hit to land.
            action.OnPointerDown(new PointerEventData(EventSystem.current));
            action.OnPointerUp(null);
            EngineLoop.Step(8);

            // The panel whose name ends in "(Clone)" is the instantiated one; Single requires
            // exactly one such panel.
            var bar = Object.FindObjectOfType<DamageSystem.HealthBar.UIHealthBarView>()
                .GetComponentsInChildren<DamageSystem.HealthBar.UIHealthBarPanel>(true).Single(p => p.name.EndsWith("(Clone)"));
            // After one spear hit the bar's slider must read between 0.8 and 0.9.
            Assert.InRange(bar.GetComponentInChildren<Slider>(true).value, 0.8f, 0.9f);
            Assert.True(bar.AvailableToShow);

            c.Resolve<DamageManager>().DoDamage(shark, 100f); // what the spear's and the axe's hits do
            EngineLoop.Step(30);
            // 100 damage kills the shark. After 30 frames its drop container is enabled, and
            // opening it yields a container with Uid "Shark".
            Assert.True(shark.GetComponent<DropContainerComponent>().enabled);
            c.Resolve<DropContainerManager>().OpenContainer(shark);
            Assert.Equal("Shark", c.Resolve<DropContainerManager>().Current.Uid);
        }

        [Fact]
        public void AfterTheTutorialTheRaidTableSendsAZombieThenAnEnemyRaftWhoseZombiesSwimToTheRaft()
        {
            var c = Game();
            var fabric = c.Resolve<EnemyFabric>();
            var status = c.Resolve<PlayerStatus>();
            c.Resolve<TutorialDone>().Fire();
            // Refills hunger, thirst and health on every frame so the player survives the long
            // stretches of fast game time.
            System.Action live = () => { status.Hunger.Apply(100); status.Thirst.Apply(100); status.Health.Apply(100); };
            Time.timeScale = 300f; // ten seconds a frame

            // No second manager within the first 880 s, then one within the next 60 s, so the
            // first raid comes between those times. At 10 s a frame the check is only that
            // precise.
            Assert.False(Until(() => fabric.GetManagers().Count > 1, 880f, live));
            Assert.True(Until(() => fabric.GetManagers().Count > 1, 60f, live));
            // Last is taken to be the manager that just arrived, and it must be one of the two
            // zombie kinds.
            Assert.Contains(fabric.GetManagers().Values.Last().GetTruncateUid, new[] { "ZombieSwimmer", "ZombieCommando" });

            // Up to 1800 s for the enemy raft. Its crew are the managers whose uid ends in OnRaft,
            // and there must be exactly two.
            Assert.True(Until(() => c.Resolve<VehiclesSpawingManager>().IsVehicleAlreadyInGame("BigRaft"), 1800f, live));
            var crew = fabric.GetManagers().Values.Where(m => m.GetTruncateUid.EndsWith("OnRaft")).ToList();
            Assert.Equal(2, crew.Count);
            // Normal speed is restored before the crew's swim is checked. All of them must come
            // within 5 units of the origin inside 90 s.
            Time.timeScale = 1f;
            Assert.True(Until(() => crew.All(m => m.GetObject.transform.position.magnitude < 5f), 90f, live));
        }

        [Fact]
        public void AZombieCommandoWhoClimbsOntoTheRaftWalksToThePlayerAndHurtsHim()
        {
            var c = Game();
            c.Resolve<TutorialDone>().Fire();
            var health = c.Resolve<PlayerStatus>().Health;
            // Spawned at (10, -1, 0), below the water beside the raft, turned 90 degrees about the
            // y axis.
            var zombie = c.Resolve<EnemyFabric>() // as the raid table sends one commando
                .Create("ZombieCommando", TypeManager.ZombieCommando, new Vector3(10f, -1f, 0f), new Vector3(0, 90, 0)).GetObject.transform;
            Assert.True(Until(() => zombie.position.y > 0f, 10f)); // swum to the raft's edge and climbed on

            Assert.True(Until(() => health.Value < 100, 10f)); // its own body does not block its way across the raft
            // The zombie must still be on the raft (y above 0) and within 2 units of the player's
            // Movement.
            Assert.True(zombie.position.y > 0f && Vector3.Distance(zombie.position, Object.FindObjectOfType<Movement>().transform.position) < 2f);
        }

        [Fact]
        public void DamageGoesOnlyToEnemiesAndABuildingCannotBeDamaged()
        {
            var c = Game();
            var damage = c.Resolve<DamageManager>();
            var shark = Shark(c);
            var rock = new GameObject("Rock");

            // An untagged object takes damage without throwing, and so does zero damage on the
            // shark.
            damage.DoDamage(rock, 50f);
            damage.DoDamage(shark.GetObject, 0f);
            rock.tag = "Build";
            // Assert.Throws matches the exact type, so the call must throw System.Exception
            // itself, not a subclass.
            Assert.Throws<System.Exception>(() => damage.DoDamage(rock, 50f));
            // ?. and ?? treat a missing statistics entry as 0, so either no entry or a zero total
            // passes.
            Assert.Equal(0d, c.Resolve<StatisticsManager>().GetLocalEntry("player.damage." + shark.GetUid)?.Total ?? 0d);
        }
    }
}
