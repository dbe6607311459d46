/*
 * Drives the GameOver scene from a saved dead player. It checks the statistics window, respawn for
 * dublons or video, and the new-game sequence of boxes, reading private view fields by reflection.
 * Respawn builds the state each test starts from: fresh data, registered scene builders, an empty
 * Game scene, statistics and a PlayerJson saved under "Player.Data". It then loads GameOver and
 * presses the statistics window's Next. Tests click buttons, step frames and read back what was
 * stored through the project-wide IDataService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Acme.Ad;
using Acme.Advertising.Enums;
using Acme.Cloud.DataService.Interfaces;
using Acme.DataService;
using Containers.Models;
using Host;
using Save.Models;
using Statistics;
using Survival.Controllers;
using Survival.GameOver;
using Survival.Models;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Survival.Tests
{
    /// <summary>The GameOver scene from a player saved as dead, started through the host's scene builder.</summary>
    public class GameOverTests
    {
        /// <summary>
        /// The SceneContext is looked up on each call, so it follows whichever scene is currently
        /// loaded.
        /// </summary>
        private static T Resolve<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        /// <summary>
        /// Resolved from the project container rather than a scene's, so it stays reachable after
        /// GameOver gives way to Game.
        /// </summary>
        private static IDataService Data => ProjectContext.Instance.Container.Resolve<IDataService>();

        /// <summary>
        /// Looked up on every access, so each assert reads what is stored at that moment.
        /// </summary>
        private static PlayerJson Saved => Data.GetObject<PlayerJson>("Player.Data");

        private static T Field<T>(object owner, string name)
        {
            // Walks up the base types, because a DeclaredOnly lookup on one type does not see
            // private fields declared in its base classes.
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(owner);
            }
            // Not found on any type: the exception names the runtime type and the field. A field
            // of the wrong type fails instead at the cast.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        private static void Click(UISimpleButton button) => button.OnPointerClick(null);

        /// <summary>A player killed by a shark after its earlier deaths, with wood in the backpack; then the
        /// statistics window's Next, which opens the respawn window.</summary>
        private static RespawnWindowView Respawn(int dublon, int deaths = 1)
        {
            Engine.Fresh();
            Scenes.Register();
            // Game gets an empty builder, so a respawn loads an empty scene and the tests only
            // check its name.
            EngineLoop.RegisterScene("Game", () => { });
            var statistics = ProjectContext.Instance.Container.Resolve<StatisticsManager>();
            // Each earlier death is counted and saved globally before this run's own figures are
            // added.
            for (var i = 0; i < deaths; i++) statistics.Inc("player.death");
            statistics.SaveGlobal();
            statistics.Add("player.gameTime", 2700);
            statistics.Inc("player.enemyKills");
            statistics.Add("resource.collected.all", 40);
            var backpack = new StorageJson("Backpack", 15);
            // 15 cells, the first two holding 5 Wood each (10 in all), the rest with an empty uid
            // and 0.
            for (var i = 0; i < 15; i++) backpack.C[i] = new CellData { U = i < 2 ? "Wood" : "" , Q = i < 2 ? 5 : 0 };
            Data.SetObject("Player.Data", new PlayerJson
            {
                IsDie = true, Death = "Shark", Dublon = dublon, Containers = new List<StorageJson> { backpack }
            });
            SceneManager.LoadScene("GameOver");
            EngineLoop.Step(2);

            var statisticsView = Resolve<StatisticsWindowView>();
            Assert.Equal("EATEN BY A SHARK", Field<Text>(statisticsView, "_heading").text);
            // The three statistics texts are expected to read "3", "1" and "40" for these inputs.
            Assert.Equal(new[] { "3", "1", "40" }, new[] { "_gameTime", "_sharkKills", "_resource" }.Select(f => Field<Text>(statisticsView, f).text));
            // Invokes Next's onClick directly, then gives the window 20 frames to make way for the
            // respawn window.
            Field<Button>(statisticsView, "_next").onClick.Invoke();
            EngineLoop.Step(20);
            return Resolve<RespawnWindowView>();
        }

        [Fact]
        public void FirstDeathShowsStatisticsAndRespawnForDublonsKeepsTheInventoryAndLoadsTheGame()
        {
            // After one death both texts read 100. Paying leaves 0 dublons, saves
            // RespawnType.Dublon, keeps the 10 Wood and loads Game.
            var view = Respawn(dublon: 40);
            Assert.Equal("100", Field<Text>(view, "_dublonRespawn").text);
            Assert.Equal("100", Field<Text>(view, "_dublonPlayer").text);

            Click(Field<UISimpleButton>(view, "_respawnByDublon"));
            EngineLoop.Step(1);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(0, Saved.Dublon);
            Assert.Equal(RespawnType.Dublon, Saved.RespawnType);
            Assert.Equal(10, Saved.Containers.SelectMany(c => c.C).Where(c => c.U == "Wood").Sum(c => c.Q));
        }

        [Fact]
        public void EachEarlierDeathAddsToThePriceAndTooFewDublonsAreRefused()
        {
            // After three deaths the price is 150. The 140 held is not enough, so the scene stays
            // GameOver and the dublons are untouched.
            var view = Respawn(dublon: 140, deaths: 3);
            Assert.Equal("150", Field<Text>(view, "_dublonRespawn").text);

            Click(Field<UISimpleButton>(view, "_respawnByDublon"));
            EngineLoop.Step(1);
            Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
            Assert.Equal(140, Resolve<PlayerManager>().GetPlayerJson().Dublon);
        }

        [Fact]
        public void NewGameEmptiesTheContainersTheBoxesOpenInTurnAndRestartStartsFreshWithTheRewards()
        {
            var view = Respawn(dublon: 120);
            // Four shark.destroyBuild increments, then the leaderboard is loaded with 5 and 300.
            for (var i = 0; i < 4; i++) Resolve<StatisticsManager>().Inc("shark.destroyBuild");   // the newbie bonus: a spear
            Resolve<Leaderboard>().Load(5, 300);
            Click(Field<UISimpleButton>(view, "_newGame"));
            EngineLoop.Step(40);
            // After New Game every saved cell quantity is 0.
            Assert.All(Saved.Containers.SelectMany(c => c.C), c => Assert.Equal(0, c.Q));
            var player = Field<PlayerJson>(Resolve<BoxesWindowManager>(), "_player");
            var buttons = Field<OpenButtonForBox[]>(Resolve<BoxesWindowView>(), "_buttons");

            // Box 1 opened out of turn gives nothing; box 0 must go first.
            Click(buttons[1]);                       // not its turn: the free box opens first
            Assert.Empty(player.SavedItems);
            Click(buttons[0]);
            // Opening box 0 hides its button and shows box 1's.
            Assert.Equal((false, true), (buttons[0].gameObject.activeSelf, buttons[1].gameObject.activeSelf)); // the next box's turn
            Click(buttons[1]);
            Click(buttons[2]);
            // Opening box 2 shows an interstitial ad, and by then the player's dublons have
            // dropped from 120 to 70.
            Assert.Contains(Advertise.Interstitial, AdSdk.ShownInterstitials);
            Assert.Equal(70, player.Dublon);

            // Box 3 restarts. After 45 frames Game is active and RespawnType.NewGame is saved. The
            // first saved item is Wood or Plastic, followed by Rope, Metal and WoodenSpear in that
            // order.
            Click(buttons[3]);
            EngineLoop.Step(45);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(RespawnType.NewGame, Saved.RespawnType);
            Assert.Equal(new[] { "Rope", "Metal", "WoodenSpear" }, Saved.SavedItems.Skip(1).Select(i => i.Thing.Uid));
            Assert.Contains(Saved.SavedItems[0].Thing.Uid, new[] { "Wood", "Plastic" });
            // The leaderboard's 5 entries are stored in a separate "Leaderboard" data service, not
            // in the main one.
            Assert.Equal(5, new DictionaryDataService("Leaderboard").GetInt("Entries"));
            Assert.False(Data.Has("Entries"));
        }

        [Fact]
        public void ABoxTappedWhileTheWindowClosesForTheRestartStaysShut()
        {
            var view = Respawn(dublon: 120);
            Click(Field<UISimpleButton>(view, "_newGame"));
            EngineLoop.Step(40);
            var player = Field<PlayerJson>(Resolve<BoxesWindowManager>(), "_player");
            var buttons = Field<OpenButtonForBox[]>(Resolve<BoxesWindowView>(), "_buttons");
            Click(buttons[0]);
            // After the restart click, box 1 shows no ad and gives nothing; only box 0's item is
            // saved.
            Click(buttons[3]); // restart: the window lets go of its buttons and closes
            Click(buttons[1]);
            Assert.Empty(AdSdk.ShownInterstitials);
            Assert.Single(player.SavedItems);
        }

        [Fact]
        public void WithoutConnectionVideoRespawnIsRefusedTheVideoBoxAsksDublonsAndTooFewAreRefused()
        {
            var view = Respawn(dublon: 20, deaths: 2);
            // With no connection, the video respawn leaves RespawnType at None.
            Application.internetReachability = NetworkReachability.NotReachable;
            Click(Field<UISimpleButton>(view, "_respawnByVideo"));
            Assert.Equal(RespawnType.None, Resolve<PlayerManager>().GetPlayerJson().RespawnType);

            Click(Field<UISimpleButton>(view, "_newGame"));
            EngineLoop.Step(40);
            var boxes = Field<List<BoxView>>(Resolve<BoxesWindowManager>(), "_boxes");
            var player = Field<PlayerJson>(Resolve<BoxesWindowManager>(), "_player");
            // Without a connection box 1 asks for dublons. With 20 it is refused: one saved item
            // and still 20 dublons.
            Assert.Equal(BoxesWindowManager.BoxKind.Dublon, boxes[1].Kind);
            var buttons = Field<OpenButtonForBox[]>(Resolve<BoxesWindowView>(), "_buttons");
            Click(buttons[0]);
            Click(buttons[1]);
            Assert.Single(player.SavedItems);
            Assert.Equal(20, player.Dublon);
        }
    }
}
