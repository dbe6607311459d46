using System;
using System.Linq;
using System.Reflection;
using Acme.Ad;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Joys;
using Host;
using Installers;
using LocalPushNotification;
using Save.Models;
using Statistics;
using Survival.Map;
using Survival.MapEvents;
using Survival.Views;
using Survival.Views.PrimitiveView;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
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
    /// <summary>The splash and the world map, started through the host's scene builders.</summary>
    public class MapTests
    {
        /// <summary>
        /// Looks the scene context up on every call, so it follows scene reloads.
        /// </summary>
        private static T Resolve<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        private static T Project<T>() => ProjectContext.Instance.Container.Resolve<T>();

        /// <summary>
        /// Walks up the base types because DeclaredOnly lookups do not see private fields of a base
        /// class; the first class declaring the name wins.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(owner);
            }
            // No class in the chain declares the field: the exception names the owner's type and
            // the field.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Unlike the other test classes, this click steps no frame, so what is checked right after
        /// must happen during the click.
        /// </summary>
        private static void Click(UISimpleButton button) => button.OnPointerClick(null);

        /// <summary>A fresh run (the raft's own scene left empty) with the player and data the seed saves, then the map.</summary>
        private static void StartMap(PlayerJson player = null, Action seed = null)
        {
            Engine.Fresh();
            Scenes.Register();
            EngineLoop.RegisterScene("Game", () => { });
            // The player is saved before Map loads so the map reads this player.
            if (player != null) Project<IDataService>().SetObject("Player.Data", player);
            // The seed runs after the player is saved and before the map loads, so it can prepare
            // other saved data or settings.
            seed?.Invoke();
            SceneManager.LoadScene("Map");
            EngineLoop.Step(2);
        }

        private static void Tap(string location) =>
            Field<UIWorldButton>(Object.FindObjectsOfType<MarkerView>().Single(m => m.Uid == location), "_button").OnClick();

        [Fact]
        public void SplashCountsTheLaunchSendsTheSessionPreloadsAdsAndLoadsTheMap()
        {
            Engine.Start(Scenes.Loading);

            Assert.Contains(AnalyticsManager.Events, e => e.Name == "game.session.start");
            // The first launch sets the game-start statistic to one.
            Assert.Equal(1d, Project<StatisticsManager>().Get("player.gameStart"));
            Assert.Contains(AdSdk.ShownBanners, b => b.Place == Acme.Advertising.BannerPlace.Splash);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);

            // Ninety frames let the splash preload an interstitial and then a rewarded ad, in that
            // order, and move on to Map.
            EngineLoop.Step(90);
            Assert.Equal(new[] { Advertise.Interstitial, Advertise.Rewarded }, AdSdk.Preloaded);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TappingAMarkerZoomsToItsLocationZoomOutReturnsAndTheJoystickPansWithinBounds()
        {
            StartMap(new PlayerJson { Dublon = 10 });
            var markers = Object.FindObjectsOfType<MarkerView>();
            Assert.Equal(5, markers.Length);

            Tap("Temple");
            var temple = Object.FindObjectOfType<SceneContext>().Container.ResolveId<LocationView>("Temple");
            // Tapping a marker moves the Dummy object to the location's position and titles the
            // event panel with its name, while all marker animators turn off.
            Assert.Equal(temple.GetPosition(), Resolve<Dummy>().transform.position);
            Assert.Equal("Temple", Field<Text>(Resolve<EventPanel>(), "_titleText").text);
            Assert.All(markers, m => Assert.False(Field<Animator>(m, "_animator").GetBool("IsEnabled")));

            // Forty frames let the zoom-in settle before zooming out turns the markers back on and
            // hides the title.
            EngineLoop.Step(40);
            Click(Field<UISimpleButton>(Resolve<CameraPanel>(), "_zoomOutButton"));
            Assert.All(markers, m => Assert.True(Field<Animator>(m, "_animator").GetBool("IsEnabled")));
            Assert.False(Field<Animator>(Resolve<EventPanel>(), "_animTitle").GetBool("IsEnabled"));

            // A pitch far out of range pushes the pan to its bound, so x is clamped to 200,
            // checked to three decimal places.
            Resolve<JoysPlayerSettings>().Joys.Pitch.Value = 1000f;
            EngineLoop.Step(1);
            Assert.Equal(200f, Resolve<Dummy>().transform.position.x, 3);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void StartingAnExpeditionTakesItsPriceAndSchedulesItsPushTooFewDublonsAreRefused()
        {
            StartMap(new PlayerJson { Dublon = 10 });
            var settings = Resolve<LocalPushManager.Settings>();
            // Allowing every hour means the push is scheduled whatever the hour is when the test
            // runs.
            settings.MinHour = 0;
            settings.MaxHour = 23;
            Tap("Islands");
            var expedition = Resolve<MapEventsManager>().GetEvent("Islands");
            Assert.Equal(3, expedition.Rewards.Distinct().Count());
            var start = Field<UIDublonButton>(Resolve<EventPanel>(), "_action");
            // The price shows in white rich text; a price of 6 reads "<color=white>6</color>".
            Assert.Equal($"<color=white>{expedition.DublonPrice}</color>", Field<Text>(start, "_price").text);

            Click(start);
            Assert.True(expedition.IsStart);
            Assert.Equal(10 - expedition.DublonPrice, Project<IDataService>().GetObject<PlayerJson>("Player.Data").Dublon);
            // The last StartPush call is checked: its first argument is 3 and its second lies
            // between 29 and 60.
            var push = AndroidJavaClass.Calls.Last(c => c.Method.EndsWith(".StartPush"));
            Assert.Equal(3, push.Args[0]);
            Assert.InRange((long)push.Args[1], 29L, 60L);

            // A second run with two dublons is refused: no event starts and the saved dublons stay
            // at two.
            StartMap(new PlayerJson { Dublon = 2 });
            Tap("Islands");
            Click(Field<UIDublonButton>(Resolve<EventPanel>(), "_action"));
            Assert.False(Resolve<MapEventsManager>().IsEventStarted());
            Assert.Equal(2, Project<IDataService>().GetObject<PlayerJson>("Player.Data").Dublon);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnExpeditionShowsItsHungerAndThirstRequirementsAgainAfterARestart()
        {
            StartMap(new PlayerJson { Dublon = 10 });
            Tap("Islands");
            Assert.All(Field<Image[]>(Resolve<EventPanel>(), "_required"), i => Assert.True(i.enabled));

            // Reloading the map must show the requirements again, not only on the first visit.
            SceneManager.LoadScene("Map");
            EngineLoop.Step(2);
            Tap("Islands");
            Assert.All(Field<Image[]>(Resolve<EventPanel>(), "_required"), i => Assert.True(i.enabled));
        }

        [Fact]
        public void AFinishedExpeditionsRewardsDoubledByVideoGoIntoTheSavedInventory()
        {
            var rewards = new[] { "Wood", "Rope", "Plastic" };
            StartMap(new PlayerJson { Dublon = 10 }, () =>
            {
                var started = new EventsStarted();
                started.List.Add(new EventData("Islands")
                {
                    IsStart = true, Rewards = rewards, DublonPrice = 6,
                    EndTime = (long)(DateTime.Now.AddMinutes(-1) - new DateTime()).TotalSeconds
                });
                Project<IDataService>().SetObject("Map.Events", started);
            });
            Tap("Islands");
            EngineLoop.Step(1);
            var getReward = Field<UISimpleButton>(Resolve<EventPanel>(), "_getReward");
            Assert.True(getReward.gameObject.activeInHierarchy);
            Click(getReward);
            var view = Resolve<UIRewardView>();
            // Each shown amount is parsed from its label, in the order of the reward list.
            var shown = Field<SubMessage[]>(view, "_rewards").Select(r => int.Parse(Field<Text>(r, "_lable").text)).ToArray();

            Click(Field<UISimpleButton>(view, "_double"));
            Assert.Contains(Acme.Advertising.Enums.Advertise.Video, AdSdk.ShownVideos);
            var saved = Project<IDataService>().GetObject<PlayerJson>("Player.Data").Containers.SelectMany(c => c.C).ToList();
            // For each reward uid the saved inventory sums to twice the shown amount, e.g. 4 shown
            // wood gives 8 saved.
            Assert.Equal(shown.Select(a => a * 2), rewards.Select(u => saved.Where(c => c.U == u).Sum(c => c.Q)));
            // Collecting the reward removes the finished expedition from the saved list.
            Assert.Empty(Project<IDataService>().GetObject<EventsStarted>("Map.Events").List);
            Assert.False(view.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AfterAnUpdateTheAnnouncementShowsOnceItsMoreOpensTheSocialAddressAndSettingsOpensThePause()
        {
            // A launch counted with no saved version makes the update announcement show on this
            // map load.
            StartMap(new PlayerJson(), () => Project<StatisticsManager>().Inc("player.gameLaunch"));
            var announce = Resolve<UIUpdatesAnnounceView>();
            Assert.True(announce.gameObject.activeSelf);
            Assert.Equal("What's new", Field<Text>(announce, "_header").text);
            Click(Field<UISimpleButton>(announce, "_more"));
            Assert.Contains("https://t.me/raft_survival", Application.OpenedUrls);
            Click(Field<UISimpleButton>(announce, "_close"));
            Assert.False(announce.gameObject.activeSelf);
            Assert.True(Resolve<MapView>().gameObject.activeSelf);

            // The side panel's settings button opens the pause view.
            Field<Button>(Resolve<SidePanel>(), "_settings").onClick.Invoke();
            Assert.True(Resolve<UIPauseView>().gameObject.activeSelf);

            SceneManager.LoadScene("Map");
            EngineLoop.Step(2);
            // After a reload the announcement stays hidden, so it shows only once.
            Assert.False(Resolve<UIUpdatesAnnounceView>().gameObject.activeSelf);
        }

        [Fact]
        public void TheSidePanelsSocialButtonShowsItsIconAndOpensItsAddress()
        {
            StartMap(new PlayerJson());
            EngineLoop.Step(1);
            var social = Object.FindObjectOfType<SocialButton>();
            // The social button's icon sprite is checked by name, and its click records the social
            // address.
            Assert.Equal("Telegram", Field<Image>(social, "_icon").sprite.name);
            Field<Button>(social, "_button").onClick.Invoke();
            Assert.Contains("https://t.me/raft_survival", Application.OpenedUrls);
        }

        [Fact]
        public void TheRaftStartsANewGameOrResumesItAndExitFromTheMapAsksAndQuits()
        {
            // With no saved player the raft offers "Start", and clicking it loads Game and logs
            // the play-button session event.
            StartMap();
            var raft = Object.FindObjectOfType<SceneContext>().Container.ResolveId<LocationView>("Raft");
            var button = Field<UIWorldButton>(raft, "_button");
            Assert.Equal("Start", button.GetComponentInChildren<Text>().text);
            button.OnClick();
            EngineLoop.Step(1);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Contains(AnalyticsManager.Events, e => e.Name == "game.session.start.playbutton");

            StartMap(new PlayerJson(), () =>
            {
                Project<StatisticsManager>().Inc("player.gameLaunch");
                // A counted launch and a saved version equal to the app's make the raft offer
                // "Resume".
                Project<IDataService>().SetString("Version", Application.version);
            });
            Tap("Raft");
            button = Field<UIWorldButton>(Object.FindObjectOfType<SceneContext>().Container.ResolveId<LocationView>("Raft"), "_button");
            Assert.Equal("Resume", button.GetComponentInChildren<Text>().text);

            // An Escape key-up held for one frame opens the exit view, whose ok quits the
            // application.
            Input.KeyUp = KeyCode.Escape;
            EngineLoop.Step(1);
            Input.KeyUp = KeyCode.None;
            var exit = Resolve<UIExitFromGameView>();
            Assert.True(exit.gameObject.activeSelf);
            Click(Field<UISimpleButton>(exit, "_ok"));
            Assert.True(Application.HasQuit);
        }

        [Fact]
        public void TheMapSchedulesTheLocalPushesThroughTheAndroidProvider()
        {
            StartMap(new PlayerJson(), () =>
            {
                var installer = Resources.Load<LocalPushSettingsInstaller>("LocalPushSettings");
                var settings = Field<LocalPushManager.Settings>(installer, "_settings");
                settings.MinHour = 0;
                settings.MaxHour = 23;
            });
            // Each recorded Android call is cut to its short method name, first argument and
            // second argument, or null when there is none.
            var calls = AndroidJavaClass.Calls.Select(c => (c.Method.Substring(c.Method.LastIndexOf('.') + 1), c.Args[0], c.Args.ElementAtOrDefault(1))).ToList();
            // StopPush must be issued for ids 1 to 6, in first-seen order.
            Assert.Equal(Enumerable.Range(1, 6).Cast<object>(), calls.Where(c => c.Item1 == "StopPush").Select(c => c.Item2).Distinct());
            Assert.Contains(("StartPushInTime", (object)1, (object)24), calls);
            Assert.Contains(("StartPushInTime", (object)2, (object)72), calls);
            Assert.Contains(AnalyticsManager.Events, e => e.Name == "push.send");
        }
    }
}
