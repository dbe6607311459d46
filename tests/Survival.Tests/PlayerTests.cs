/*
 * Runs the full Game scene and drives it the way a player would, through button clicks, signals,
 * joystick values, key presses and EngineLoop steps. It then checks statuses, the stored player,
 * settings, views and transforms. Game returns the container of the scene it starts. Tests that
 * reload the scene fetch the new container from the SceneContext found in the scene. Tests that
 * quit continue with Game(fresh: false). Click looks a UISimpleButton up by object name under a
 * view, including inactive buttons, and clicks it.
 */
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Acme.Joys;
using Containers.Controllers;
using Observer;
using Other;
using Other.Enums;
using Save.Models;
using Setting.Models;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIView;
using Survival.Widgets.UI.Button;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>The player's systems in the Game scene: statuses, eating, death, experience, day and night, moving,
    /// the pause window's settings and the exit.</summary>
    public class PlayerTests
    {
        private static DiContainer Game(bool fresh = true) => Engine.Start(fresh: fresh);

        /// <summary>
        /// GetComponentsInChildren(true) also finds buttons on inactive objects. First throws if no
        /// button under the view has the given name.
        /// </summary>
        private static void Click(Component view, string button) =>
            view.GetComponentsInChildren<UISimpleButton>(true).First(b => b.name == button).OnPointerClick(null);

        [Fact]
        public void EatingAndDrinkingRaiseTheStatusesAndUseUpOrReplaceTheItem()
        {
            var game = Game();
            var status = game.Resolve<PlayerStatus>();
            var items = game.Resolve<StackContainer>();
            var action = Object.FindObjectsOfType<UIAudioButton>().First(b => b.name == "actionButton");
            status.Health.SetValue(90);
            status.Hunger.SetValue(50);
            status.Thirst.SetValue(50);
            items.Put(new ThingType("FishFried"), 1);
            items.Put(new ThingType("FreshWater"), 1);

            items.Select(new ThingType("FishFried"));
            // A step after each selection lets the action button take up the selected item before
            // it is clicked.
            EngineLoop.Step(1);
            action.Click();
            items.Select(new ThingType("FreshWater"));
            EngineLoop.Step(1);
            action.Click();

            // From health 90, hunger 50 and thirst 50, the fish and the water together add 5
            // health, 30 hunger and 25 thirst. Both items are used up, and a Cup is left in place
            // of the water.
            Assert.Equal(95, status.Health.Value);
            Assert.Equal(80, status.Hunger.Value);
            Assert.Equal(75, status.Thirst.Value);
            Assert.Equal(0, items.Count(new ThingType("FishFried")));
            Assert.Equal(0, items.Count(new ThingType("FreshWater")));
            Assert.Equal(1, items.Count(new ThingType("Cup")));
            Assert.Equal(1, game.Resolve<Statistics.StatisticsManager>().Get("item.use.FishFried"));
        }

        [Fact]
        public void HungerAndThirstFallAsFramesPassButNotWhilePausedAndAtZeroHurtHealth()
        {
            var game = Game();
            var status = game.Resolve<PlayerStatus>();
            // After 390 steps hunger is 98 and thirst is 97, and the two status widgets show the
            // same numbers.
            EngineLoop.Step(30 * 13);
            Assert.Equal(98, status.Hunger.Value);
            Assert.Equal(97, status.Thirst.Value);
            Assert.Equal("98 97", string.Join(" ", new[] { "Hunger", "Thirst" }.Select(uid =>
                Object.FindObjectsOfType<Survival.Views.UIPanels.UIStatus>().Single(s => s.Uid == uid).GetComponentInChildren<Text>().text)));

            // While paused, 600 steps leave hunger at 98. After unpausing, 180 more steps take it
            // to 97.
            game.Resolve<Installers.Pause>().Fire(true);
            EngineLoop.Step(30 * 20);
            Assert.Equal(98, status.Hunger.Value);
            game.Resolve<Installers.Pause>().Fire(false);
            EngineLoop.Step(30 * 6);
            Assert.Equal(97, status.Hunger.Value);

            // At zero hunger, 120 steps take 4 from health, and all 4 points are counted under
            // player.damage.hunger.
            status.Hunger.SetValue(0);
            EngineLoop.Step(30 * 4);
            Assert.Equal(96, status.Health.Value);
            Assert.Equal(4, game.Resolve<Statistics.StatisticsManager>().Get("player.damage.hunger"));
        }

        [Fact]
        public void LowStatusMessagesAndTheHpAlertShowAtTheirSteps()
        {
            var game = Game();
            var status = game.Resolve<PlayerStatus>();
            var message = Object.FindObjectOfType<Survival.Views.EventsMessage.EventsMessageView>()
                .GetComponentsInChildren<Text>(true).First(t => t.name == "text1");
            // Hunger at 20 shows the hungry message. Thirst at 0 then replaces it with the dying
            // message.
            status.Hunger.SetValue(20);
            EngineLoop.Step(1);
            Assert.Equal("You are hungry", message.text);
            status.Thirst.SetValue(0);
            EngineLoop.Step(1);
            Assert.Equal("You are dying of thirst!", message.text);

            status.Health.SetValue(25);
            EngineLoop.Step(1);
            var alert = game.Resolve<UIHpAlertView>();
            Assert.True(alert.gameObject.activeSelf);
            Assert.Equal("25", alert.GetComponentsInChildren<Text>(true).First(t => t.name == "hpText").text);
            // Once the alert is closed, a further drop to 20 does not reopen it.
            Click(alert, "close");
            status.Health.SetValue(20);
            EngineLoop.Step(1);
            Assert.False(alert.gameObject.activeSelf);

            // Not while the hook is thrown (the alert pauses the game): it waits for the throw to end.
            var items = game.Resolve<StackContainer>();
            var action = Object.FindObjectsOfType<UIAudioButton>().First(b => b.name == "actionButton");
            var hook = Object.FindObjectOfType<HookDrawer>(true);
            items.Put(new ThingType("Hook"));
            items.Select(new ThingType("Hook"));
            EngineLoop.Step(1);
            // Holding the action button for 40 steps with the hook selected, then releasing it,
            // throws the hook.
            action.OnPointerDown(new PointerEventData(EventSystem.current));
            EngineLoop.Step(40);
            action.OnPointerUp(null);
            EngineLoop.Step(1);
            status.Health.SetValue(10);
            EngineLoop.Step(1);
            Assert.True(hook.Flying);
            Assert.False(alert.gameObject.activeSelf);
            // Steps until the hook object goes inactive, with a cap of 200 steps. The alert for
            // the health of 10 set during the throw appears one step after the throw ends.
            for (var i = 0; i < 200 && hook.gameObject.activeSelf; i++) EngineLoop.Step(1);
            EngineLoop.Step(1);
            Assert.True(alert.gameObject.activeSelf);
        }

        [Fact]
        public void ARestoreByVideoRaisesTheStatusAndIsRefusedWithoutConnection()
        {
            var game = Game();
            var status = game.Resolve<PlayerStatus>();
            var bar = game.Resolve<UIHudStatusBar>();
            status.Hunger.SetValue(40);
            status.Thirst.SetValue(50);
            EngineLoop.Step(1);
            var restore = bar.GetComponentsInChildren<UISimpleButton>(true).First(b => b.name == "restoreHunger");
            Assert.True(restore.gameObject.activeSelf);

            // The click raises hunger from 40 to 65 at once, and a step later the restore button
            // is hidden.
            restore.OnPointerClick(null);
            Assert.Equal(65, status.Hunger.Value);
            EngineLoop.Step(1);
            Assert.False(restore.gameObject.activeSelf);

            // Without a connection the thirst restore is refused: thirst stays at 50 and the
            // attention popup opens.
            Application.internetReachability = NetworkReachability.NotReachable;
            Click(bar, "restoreThirst");
            Assert.Equal(50, status.Thirst.Value);
            Assert.True(game.Resolve<UIAlertAttentionPopup>().gameObject.activeSelf);
        }

        [Fact]
        public void HealthAtZeroSavesThePlayerAsDeadAndLoadsGameOver()
        {
            var game = Game();
            // Damage of 100 takes health from its starting value to zero. Two steps later the
            // stored player is marked dead with the source "Shark", and GameOver is the active
            // scene.
            game.Resolve<Damage>().Fire("Shark", 100);
            EngineLoop.Step(2);

            var player = game.Resolve<IDataService>().GetObject<PlayerJson>("Player.Data");
            Assert.True(player.IsDie);
            Assert.Equal("Shark", player.Death);
            Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ExperienceRaisesTheLevelAtThePlayerLevelsThresholdsAndIsKept()
        {
            var game = Game();
            game.Resolve<AddExpirience>().Fire(400);
            EngineLoop.Step(1);
            var popup = Object.FindObjectOfType<Survival.Views.UIPanels.UIExpiriencePanel>().GetComponentsInChildren<Text>(true);
            // The experience panel shows one active text, "+ 400", and 40 steps later none of its
            // texts is active.
            Assert.Equal("+ 400", popup.Single(t => t.gameObject.activeSelf).text);
            EngineLoop.Step(40);
            Assert.DoesNotContain(popup, t => t.gameObject.activeSelf);

            var player = game.Resolve<PlayerManager>().GetPlayerJson();
            // The 400 points leave the player at Level 2 with 100 carried over and 3 points. The
            // HUD's level text reads "3", one more than the stored Level.
            Assert.Equal(2, player.Level);
            Assert.Equal(100f, player.CurrentExpirience);
            Assert.Equal(3, player.Points);
            Assert.Equal("3", game.Resolve<UIHudStatusBar>().GetComponentsInChildren<Text>(true).First(t => t.name == "level").text);

            // Reloading Game creates a new SceneContext, so the container is fetched again from
            // the scene before the kept level is read.
            game.Resolve<LoadLevelManager.LevelManager>().LoadScene("Game");
            EngineLoop.Step(2);
            game = Object.FindObjectOfType<SceneContext>().Container;
            Assert.Equal(2, game.Resolve<PlayerManager>().GetPlayerJson().Level);
            Assert.Equal(100f, game.Resolve<PlayerManager>().GetPlayerJson().CurrentExpirience);
        }

        [Fact]
        public void ThePauseWindowChangesTheSettingsAndTheyAreKeptAfterARestart()
        {
            var game = Game();
            Object.FindObjectsOfType<UIAudioButton>().First(b => b.name == "pauseButton").Click();
            var view = game.Resolve<UIPauseView>();
            Assert.True(view.gameObject.activeSelf);
            view.GetComponentsInChildren<Slider>(true).First(s => s.name == "volume").value = 0.3f;
            // The sensitivity slider at 0.2 shows up after the restart as a sensitivity of 0.7,
            // both in the settings and in the joysticks.
            view.GetComponentsInChildren<Slider>(true).First(s => s.name == "sensivity").value = 0.2f;
            // Vibration and graphics start on, so these clicks turn them off. The language button
            // moves from English to Russian.
            Click(view, "vibrationOn");
            Click(view, "graphicsOn");
            Click(view, "language");
            Click(view, "close");
            EngineLoop.Step(10);
            Assert.False(view.gameObject.activeSelf);

            Application.Quit();
            game = Game(fresh: false);
            var settings = game.Resolve<GameSettings>();
            Assert.Equal(0.3f, settings.Volume);
            Assert.Equal(0.7f, settings.Sensitivity, 3);
            Assert.Equal(0.7f, game.Resolve<JoysPlayerSettings>().Joys.Sensitivity, 3);
            Assert.False(settings.Vibration);
            Assert.False(settings.Graphics);
            Assert.Equal("Russian", settings.Language);
            // The mixer holds the volume in decibels: 20 * log10(0.3) is about -10.46.
            Assert.True(game.Resolve<AudioMixer>().GetFloat("Volume", out var decibels));
            Assert.Equal(-10.46f, decibels, 2);

            // The look touchpad turns the view by the kept sensitivity, and only while the finger moves.
            var touchpad = Object.FindObjectOfType<UIHudControlsPanel>().LookTouchpad;
            var finger = new PointerEventData(null);
            touchpad.OnBeginDrag(finger);
            finger.position += new Vector2(5f, 0f);
            touchpad.OnDrag(finger);
            EngineLoop.Step(10);
            // A 5-unit drag with the kept sensitivity of 0.7 turns the view to 21 degrees about y.
            Assert.Equal(5 * 6 * 0.7f, Object.FindObjectOfType<Movement>().transform.localEulerAngles.y, 1);
        }

        [Fact]
        public void ExitAsksThenSavesThePlayerAndQuits()
        {
            var game = Game();
            var view = game.Resolve<UIExitFromGameView>();
            // Input.KeyUp is set for one step and cleared afterwards, so the Escape release is
            // seen only once. It opens the exit view without quitting.
            Input.KeyUp = KeyCode.Escape;
            EngineLoop.Step(1);
            Input.KeyUp = KeyCode.None;
            Assert.True(view.gameObject.activeSelf);
            Assert.False(Application.HasQuit);

            game.Resolve<PlayerManager>().GetPlayerJson().Dublon = 77;
            // Confirming writes the live player to the store, including the changed Dublon of 77,
            // and sets Application.HasQuit.
            Click(view, "ok");
            Assert.True(Application.HasQuit);
            Assert.Equal(77, game.Resolve<IDataService>().GetObject<PlayerJson>("Player.Data").Dublon);
        }

        [Fact]
        public void TheWorldTimeAdvancesDayTurnsToNightAndTheLightsFollow()
        {
            var game = Game();
            var observers = game.Resolve<ObserverManager>();
            var time = observers.GetObserver<float>("WorldTime");
            var day = observers.GetObserver<DayState>("Day");
            var sun = Object.FindObjectOfType<Sun>().GetComponent<Light>();
            var moon = Object.FindObjectOfType<MoonLight>().GetComponent<Light>();
            var start = time.Value;
            // 300 steps advance WorldTime by 20, so it is still day and the sun is brighter than
            // 0.4.
            EngineLoop.Step(30 * 10);
            Assert.Equal(start + 20f, time.Value, 0);
            Assert.Equal(DayState.Day, day.Value);
            Assert.True(sun.intensity > 0.4f);

            // From 23 * 60, another 300 steps give night: the sun is at 0 and the moon is brighter
            // than 0.4.
            time.SetValue(23 * 60f);
            EngineLoop.Step(30 * 10);
            Assert.Equal(DayState.Night, day.Value);
            Assert.Equal(0f, sun.intensity);
            Assert.True(moon.intensity > 0.4f);
        }

        [Fact]
        public void JoysticksMoveAndTurnThePlayerWhoClimbsLaddersAndSwimsInTheSea()
        {
            var game = Game();
            var joys = game.Resolve<JoysPlayerSettings>().Joys;
            var player = Object.FindObjectOfType<Movement>();
            var start = player.Position;
            // Straight held at 1 for 15 steps moves the player 1 unit along z. Yaw held at 1 for 5
            // steps turns the player to 30 degrees.
            joys.Straight.Value = 1f;
            EngineLoop.Step(15);
            joys.Straight.Value = 0f;
            Assert.Equal(start.z + 1f, player.Position.z, 1);
            joys.Yaw.Value = 1f;
            EngineLoop.Step(5);
            joys.Yaw.Value = 0f;
            Assert.Equal(30f, player.transform.localEulerAngles.y, 1);

            var ladder = new GameObject("Ladder", typeof(BoxCollider), typeof(LadderController));
            ladder.GetComponent<BoxCollider>().isTrigger = true;
            // A trigger half a unit ahead of the player. Two steps later the same forward input
            // raises the player by 1 unit in y instead.
            ladder.transform.position = player.Position + player.transform.forward * 0.5f;
            EngineLoop.Step(2);
            var height = player.Position.y;
            joys.Straight.Value = 1f;
            EngineLoop.Step(15);
            joys.Straight.Value = 0f;
            Assert.Equal(height + 1f, player.Position.y, 1);

            var swimming = false;
            game.Resolve<Swimming>().Listen(s => swimming = s);
            // Moving to (10, 1, 10) sends Swimming with true within 30 steps and shows the
            // swimming message.
            player.SetPosition(new Vector3(10f, 1f, 10f));
            EngineLoop.Step(30);
            Assert.True(swimming);
            Assert.Equal("You are swimming", Object.FindObjectOfType<Survival.Views.EventsMessage.EventsMessageView>()
                .GetComponentsInChildren<Text>(true).First(t => t.name == "text1").text);
        }

        [Fact]
        public void TheViewTurnsUpToAPointAboveTheEyesThatItIsToldToLookAt()
        {
            var game = Game();
            var eye = Camera.main.transform;
            game.Resolve<PlayerLookAt>().Fire(eye.position + new Vector3(0f, 1f, 2f), 0.5f);
            EngineLoop.Step(30);
            // localEulerAngles.x lies between 0 and 360, so a pitch of 333.4 is read through
            // DeltaAngle as -26.6, and a negative pitch about x means looking up.
            Assert.Equal(-26.6f, Mathf.DeltaAngle(0f, eye.localEulerAngles.x), 1); // up, by atan(1/2)
        }

        [Fact]
        public void WhatIsNotFoodStaysAndStatusesStopAtTheirMaximum()
        {
            var game = Game();
            var status = game.Resolve<PlayerStatus>();
            var items = game.Resolve<StackContainer>();
            var consumator = game.Resolve<Consumator>();
            items.Put(new ThingType("Wood"), 1);
            items.Put(new ThingType("FishFried"), 1);
            var wood = items.Count(new ThingType("Wood"));
            status.Hunger.SetValue(95);

            // Consuming wood changes neither its count nor hunger. From 95, the fish stops hunger
            // at the maximum of 100, and health stays at 100.
            consumator.Consume(game.Resolve<Items>().Get("Wood"));
            Assert.Equal(wood, items.Count(new ThingType("Wood")));
            Assert.Equal(95, status.Hunger.Value);
            consumator.Consume(game.Resolve<Items>().Get("FishFried"));
            Assert.Equal(100, status.Hunger.Value);
            Assert.Equal(100, status.Health.Value);
        }

        [Fact]
        public void ExperienceStopsAtTheLastLevel()
        {
            var game = Game();
            var player = game.Resolve<PlayerManager>().GetPlayerJson();
            // Levels.Length - 1 is the last level index, and 100000 points must not move the
            // player past it.
            player.Level = game.Resolve<PlayerLevels>().Levels.Length - 1;
            game.Resolve<AddExpirience>().Fire(100000);
            Assert.Equal(game.Resolve<PlayerLevels>().Levels.Length - 1, player.Level);
        }

        [Fact]
        public void AContinuedGameGetsBackItsWorldTime()
        {
            var game = Game();
            var time = game.Resolve<ObserverManager>().GetObserver<float>("WorldTime");
            // The world time of 1200 is set before the scene reloads and must be the same in the
            // new scene's observer.
            time.SetValue(20 * 60f);
            game.Resolve<LoadLevelManager.LevelManager>().LoadScene("Game");
            EngineLoop.Step(2);
            game = Object.FindObjectOfType<SceneContext>().Container;
            Assert.Equal(20 * 60f, game.Resolve<ObserverManager>().GetObserver<float>("WorldTime").Value, 0);
        }
    }
}
