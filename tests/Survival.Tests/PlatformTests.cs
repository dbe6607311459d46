/*
 * Builds a small scene called "Platform" that holds only the shared platform services and the
 * statistics installer, and checks storage, statistics, localization, settings, per-frame
 * stepping, level loading, A/B groups and local pushes. Start registers a scene builder with
 * EngineLoop and loads the scene. The builder first runs the optional build action, then adds
 * PlatformInstaller, StatisticInstaller and a SceneContext, and the static _context keeps that
 * context for Resolve. Relaunch resets the engine without calling Engine.Fresh again, so the data
 * folder stays and each test can check what survives to a new run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Acme.AbTest;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.DataService;
using Acme.Localization.Components;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using Installers;
using LoadLevelManager;
using LoadLevelManager.Signals;
using LocalPushNotification;
using Setting.Models;
using Spreadsheets.Stepables;
using Statistics;
using Statistics.Signals;
using Survival.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>The maker's platform code: saves, statistics, localization, settings, stepping, levels, A/B tests.</summary>
    public class PlatformTests
    {
        /// <summary>
        /// Name under which Start registers and loads the scene. The statistics test reloads it to
        /// end the scene.
        /// </summary>
        private const string Scene = "Platform";

        /// <summary>
        /// Context of the most recently built scene. Each Start's builder overwrites it, so after
        /// Relaunch, Resolve reads from the new container.
        /// </summary>
        private static SceneContext _context;

        private static T Resolve<T>() => _context.Container.Resolve<T>();

        /// <summary>Registers a small scene binding the platform as the game's installers do (plus the game's own
        /// StatisticInstaller), with the extra bindings and objects given, and starts it.</summary>
        private static void Start(Action<DiContainer> bindings = null, Action build = null, Action<DiContainer> dataService = null)
        {
            // The builder runs when the scene loads, so objects made by build exist before the
            // SceneContext and its installers are added.
            EngineLoop.RegisterScene(Scene, () =>
            {
                build?.Invoke();
                var go = new GameObject("SceneContext");
                var platform = go.AddComponent<PlatformInstaller>();
                platform.Bindings = bindings;
                // The default DataService binding is replaced only when a test passes one.
                // Otherwise one DictionaryDataService serves every consumer.
                if (dataService != null) platform.DataService = dataService;
                var statistics = go.AddComponent<StatisticInstaller>();
                _context = go.AddComponent<SceneContext>();
                // The platform installer comes before the statistics installer in this list, and
                // both install into the context's single container.
                _context.Installers = new List<MonoInstaller> { platform, statistics };
            });
            SceneManager.LoadScene(Scene);
        }

        /// <summary>The same data folder, a fresh engine: what a new run of the game finds.</summary>
        private static void Relaunch(Action<DiContainer> bindings = null, Action build = null)
        {
            // Engine.Fresh is not called here, so the folder written by the previous run is what
            // the new run reads.
            EngineLoop.Reset();
            Start(bindings, build);
        }

        [Fact]
        public void ValueSavedThroughTheDataServiceIsReadBackWhenTheGameStartsAgain()
        {
            var folder = Engine.Fresh();
            Start();
            var data = Resolve<IDataService>();
            data.SetInt("Map.Events.Seed", 42);
            data.SetObject("Player.Data", new Probe { Name = "Raft", Dublons = 100 });
            data.SetBool("SaveGameIs", true);
            // One step after the writes, PlayerPrefs.json is present in the folder returned by
            // Engine.Fresh.
            EngineLoop.Step(1);

            Assert.True(File.Exists(Path.Combine(folder, "PlayerPrefs.json")));
            // The int, the bool and both fields of the Probe object must come back unchanged in
            // the new run.
            Relaunch();
            data = Resolve<IDataService>();
            Assert.Equal(42, data.GetInt("Map.Events.Seed"));
            Assert.True(data.GetBool("SaveGameIs"));
            var probe = data.GetObject<Probe>("Player.Data");
            Assert.Equal("Raft", probe.Name);
            Assert.Equal(100, probe.Dublons);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void GameOverLeaderboardKeepsItsOwnStoreBesideTheGameOne()
        {
            Engine.Fresh();
            Start(dataService: c =>
            {
                // GameOver: the game's store for the scene, the "Leaderboard" store for the leaderboard.
                c.Bind<IDataService>().FromMethod(_ => new DictionaryDataService()).AsSingle();
                // The test relies on Leaderboard receiving this store and not the unconditional
                // one bound above.
                c.Bind<IDataService>().To<DictionaryDataService>().AsSingle().WhenInjectedInto<Leaderboard>();
                // The name "Leaderboard" reaches only DictionaryDataService instances built by the
                // container. The game store is created in FromMethod with the parameterless
                // constructor, so it does not receive the name.
                c.Bind<string>().FromInstance("Leaderboard").WhenInjectedInto<DictionaryDataService>();
                c.BindInterfacesAndSelfTo<Nicknames>().AsSingle();
                c.BindInterfacesAndSelfTo<Leaderboard>().AsSingle();
            });
            var game = Resolve<IDataService>();
            game.SetInt("Entries", 1);
            // After Load(5, 1000) the leaderboard store holds an "Entries" count of 5 and entries
            // keyed "0" onward.
            Resolve<Leaderboard>().Load(5, 1000);

            // The game store keeps its own "Entries" of 1 and has no entry "0", so the two stores
            // do not share keys.
            Assert.Equal(1, game.GetInt("Entries"));
            Assert.Null(game.GetObject<LeaderboardEntry>("0"));
            // A new DictionaryDataService made with the same name sees the leaderboard's data, so
            // a store is identified by its name.
            var leaderboard = new DictionaryDataService("Leaderboard");
            Assert.Equal(5, leaderboard.GetInt("Entries"));
            Assert.Equal(Resolve<Leaderboard>().Entries[0].Nickname, leaderboard.GetObject<LeaderboardEntry>("0").Nickname);

            // A missing key returns the default passed in, here 7.
            Assert.Equal(7, game.GetInt("Nothing", 7));
            // Deleting from the game store leaves the same key in the leaderboard store.
            game.Delete("Entries");
            Assert.False(game.Has("Entries"));
            Assert.True(leaderboard.Has("Entries"));
        }

        [Fact]
        public void StatisticIncrementedBySignalIsCountedAndKept()
        {
            Engine.Fresh();
            Start();
            // Each Inc adds one to the key's count, while Add adds its amount to the total. Two
            // Incs therefore give Get 2 and a count of 2, and one Add of 2.5 gives a total of 2.5.
            Resolve<StatisticsInc>().Fire("player.fishCaught");
            Resolve<StatisticsInc>().Fire("player.fishCaught");
            Resolve<StatisticsAdd>().Fire("player.swimDistance", 2.5);

            var statistics = Resolve<StatisticsManager>();
            Assert.Equal(2d, statistics.Get("player.fishCaught"));
            Assert.Equal(2, statistics.GetLocalEntry("player.fishCaught").Count);
            Assert.Equal(2.5, statistics.GetEntry("player.swimDistance").Total);

            SceneManager.LoadScene(Scene); // the scene ends: the local entries are kept
            EngineLoop.Step(1);
            // After relaunching, the local value of 2 is still there, but no global entry exists
            // because SaveGlobal was never called.
            Relaunch();
            statistics = Resolve<StatisticsManager>();
            Assert.Equal(2d, statistics.Get("player.fishCaught"));
            Assert.Null(statistics.GetGlobalEntry("player.fishCaught"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void GlobalStatisticsGainOnlyWhatIsNewAtEachSaveAndOutliveANewGame()
        {
            Engine.Fresh();
            Start();
            var statistics = Resolve<StatisticsManager>();
            var inc = Resolve<StatisticsInc>();

            inc.Fire("player.death");
            // Global statistics take only the growth since the previous save. The first SaveGlobal
            // adds 1 and the second adds 0, so the global count stays at 1.
            statistics.SaveGlobal();
            statistics.SaveGlobal(); // saved twice (a respawn, another death): counted once
            Assert.Equal(1, statistics.GetGlobalEntry("player.death").Count);

            // GetEntry counts 2 here and the next save raises the global count to 2. After
            // ClearLocal and one more Inc, Get gives the local 1 while GetEntry gives 3, which is
            // the global 2 plus the local 1.
            inc.Fire("player.death");
            Assert.Equal(2, statistics.GetEntry("player.death").Count);
            statistics.SaveGlobal();
            Assert.Equal(2, statistics.GetGlobalEntry("player.death").Count);

            statistics.ClearLocal(); // a new game
            inc.Fire("player.death");
            Assert.Equal(1d, statistics.Get("player.death"));
            Assert.Equal(3, statistics.GetEntry("player.death").Count);
            // A key never touched gives an entry with total 0 rather than null, unlike
            // GetGlobalEntry for a key never saved.
            Assert.Equal(0d, statistics.GetLocalEntry("player.enemyKills").Total);
            Assert.Equal(0d, statistics.GetEntry("player.gameStart").Total);
        }

        [Fact]
        public void StatisticEventFiresForListenedKeysUntilEveryListenerLetsGo()
        {
            Engine.Fresh();
            Start();
            var statistics = Resolve<StatisticsManager>();
            var events = new List<(string, double)>();
            Resolve<StatisticEvent>().Listen((key, entry) => events.Add((key, entry.Total)));

            // Listening is counted per call, so two Listens need two Unlistens.
            statistics.Listen("shark.event");
            statistics.Listen("shark.event"); // the quests and the shark both
            // Trace of the sequence: the shark increment sends ("shark.event", 1). The death
            // increment sends nothing because that key is not listened to. After one Unlisten the
            // key still sends ("shark.event", 2). After the second Unlisten, the third shark
            // increment sends nothing.
            Resolve<StatisticsInc>().Fire("shark.event");
            Resolve<StatisticsInc>().Fire("player.death");
            statistics.Unlisten("shark.event");
            Resolve<StatisticsInc>().Fire("shark.event");
            statistics.Unlisten("shark.event");
            Resolve<StatisticsInc>().Fire("shark.event");

            Assert.Equal(new List<(string, double)> { ("shark.event", 1d), ("shark.event", 2d) }, events);
        }

        [Fact]
        public void LanguageChangeRelabelsLocalizedTextsAndIsKept()
        {
            Engine.Fresh();
            Text label = null;
            // Creates the label with Text and TextLocalization before the SceneContext exists.
            // Relaunch passes it again because the new run gets a new scene.
            void Build()
            {
                label = new GameObject("Label").AddComponent<Text>();
                label.gameObject.AddComponent<TextLocalization>();
            }

            Start(build: Build);
            label.GetComponent<TextLocalization>().Set("Interface", "Resume");
            Assert.Equal("Resume", label.text);

            // Starting from English, NextLanguage moves to Russian and the label's text changes
            // without another Set call.
            Resolve<GameSettings>().NextLanguage(); // the pause window's language button
            Assert.Equal("Russian", Resolve<LocalizationManager>().Language);
            Assert.Equal("Продолжить", label.text);

            EngineLoop.Step(1);
            Relaunch(build: Build);
            // The relaunched run starts in Russian, so the language choice was kept in the store.
            label.GetComponent<TextLocalization>().Set("Interface", "Resume");
            Assert.Equal("Продолжить", label.text);
            Resolve<GameSettings>().NextLanguage(); // after the last language, the first
            Assert.Equal("Resume", label.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LocalizationFallsBackToTheKeyAndFillsValues()
        {
            Engine.Fresh();
            Start();
            var localization = Resolve<LocalizationManager>();

            // An unknown key comes back as the key itself.
            Assert.Equal("Unknown.Key", localization.Get("Unknown.Key"));
            // GetText fills {0} from the arguments. With null arguments the template is returned
            // unfilled, as "Level {0}".
            Assert.Equal("Level 3", localization.GetText("Crafting.Level", new object[] { 3 }));
            Assert.Equal("Level {0}", localization.GetText("Crafting.Level", null));
            // The two-argument Get reads the same text as the dotted key "Popups.Alert.Header".
            Assert.Equal(localization.Get("Popups.Alert.Header"), localization.Get("Popups.Alert", "Header"));
            // An unknown language is refused with false, and the current language stays English.
            Assert.False(localization.SetLanguage("Klingon"));
            Assert.Equal("English", localization.Language);
        }

        [Fact]
        public void SettingsAreKeptWhenSaved()
        {
            Engine.Fresh();
            Start();
            var settings = Resolve<GameSettings>();
            settings.Volume = 0.25f;
            // A value above the slider's range is stored as GameSettings.MaxSensitivity, as the
            // check after the relaunch shows.
            settings.Sensitivity = 3f; // beyond the slider: clamped
            // Handheld.Vibrations counts vibrations. With vibration on, HandleVibration adds one.
            // SetVibration returns the new state, false, and after it HandleVibration adds
            // nothing.
            var vibrations = Handheld.Vibrations;
            settings.HandleVibration();
            Assert.Equal(vibrations + 1, Handheld.Vibrations);
            Assert.False(settings.SetVibration());
            settings.HandleVibration();
            Assert.Equal(vibrations + 1, Handheld.Vibrations);
            // SetGraphics also returns the new state, so false here means graphics went from on to
            // off.
            Assert.False(settings.SetGraphics());
            // Only what is saved here is checked after the relaunch: the volume, the clamped
            // sensitivity, and vibration and graphics both off.
            settings.Save();

            Relaunch();
            settings = Resolve<GameSettings>();
            Assert.Equal(0.25f, settings.Volume);
            Assert.Equal(GameSettings.MaxSensitivity, settings.Sensitivity);
            Assert.False(settings.Vibration);
            Assert.False(settings.Graphics);
        }

        [Fact]
        public void BoundStepableIsSteppedEachFrameButNotWhilePaused()
        {
            Engine.Fresh();
            // The extra binding exposes CountingStepable as IStepable and ILateStepable, through
            // which StepablesManager steps it.
            Start(c => c.BindInterfacesAndSelfTo<CountingStepable>().AsSingle());
            var stepable = Resolve<CountingStepable>();

            // Each frame calls Step and LateStep once, so 3 frames give 3 of each. While IsPaused
            // is true, neither is called, so the 2 paused frames add nothing and the single frame
            // after unpausing brings Steps to 4.
            EngineLoop.Step(3);
            Assert.Equal(3, stepable.Steps);
            Assert.Equal(3, stepable.LateSteps);

            stepable.Paused = true;
            EngineLoop.Step(2);
            Assert.Equal(3, stepable.Steps);
            Assert.Equal(3, stepable.LateSteps);

            stepable.Paused = false;
            EngineLoop.Step(1);
            Assert.Equal(4, stepable.Steps);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LevelManagerFiresUnloadLevelThenLoadsTheScene()
        {
            Engine.Fresh();
            var loaded = 0;
            // Registering a "Map" scene that only counts its loads lets the test see that
            // LoadScene ran it.
            EngineLoop.RegisterScene("Map", () => loaded++);
            Start();
            var unloads = 0;
            Resolve<UnloadLevel>().Listen(() => unloads++);
            var levels = Resolve<LevelManager>();

            // No step follows LoadScene, yet the signal has fired, the scene has been built and it
            // is already the active one.
            levels.LoadScene("Map");
            Assert.Equal(1, unloads);
            Assert.Equal(1, loaded);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AbTestGroupIsDrawnOnceAndKept()
        {
            Engine.Fresh();
            var settings = new AbTestManager.Settings
            {
                Active = true, TestName = "Tutorial", Type = TestType.InputEvent,
                Groups = new List<string> { "A", "B", "C" }
            };
            Start(c => c.BindInstance(settings));
            // The first run draws one of A, B or C. Every relaunch must then read the same group
            // back from the store.
            var group = Resolve<AbTestManager>().GetGroupName();
            Assert.Contains(group, settings.Groups);

            for (var i = 0; i < 5; i++)
            {
                Relaunch(c => c.BindInstance(settings));
                var test = Resolve<AbTestManager>();
                Assert.Equal(group, test.GetGroupName());
                // GetGroupData returns the argument at the group's position. For example, group B
                // gives "data-B".
                Assert.Equal("data-" + group, test.GetGroupData("data-A", "data-B", "data-C"));
            }
        }

        [Fact]
        public void LocalPushGoesToTheAndroidPluginWithALocalizedMessageOnlyInPrimeTime()
        {
            Engine.Fresh();
            // With MinHour 0 and MaxHour 23, the current hour always falls inside the allowed
            // hours, so the first push is sent.
            var settings = new LocalPushManager.Settings { MinHour = 0, MaxHour = 23, PushCount = 1 };
            Start(c =>
            {
                // As GameInstaller binds them, with the settings of LocalPushSettingsInstaller.
                c.Bind<AnalyticsManager>().AsSingle();
                c.BindInstance(settings);
                c.BindInterfacesAndSelfTo<LocalPushManager>().AsSingle();
                c.BindInterfacesAndSelfTo<LocalPushController>().AsSingle();
                c.BindInterfacesAndSelfTo<LocalPushAndroidProvider>().AsSingle();
            });
            var push = Resolve<LocalPushManager>();

            push.CreateRandomPushInHour(LocalPushIDs.First, 24);
            var (method, args) = Assert.Single(AndroidJavaClass.Calls);
            Assert.Equal("com.acme.push.local.PushManager.StartPushInTime", method);
            // The fourth argument is the localized "LocalPush.0" text, and it must differ from the
            // key, so a translation was found.
            Assert.Equal(new object[] { 1, 24, "", Resolve<LocalizationManager>().Get("LocalPush.0") }, args);
            Assert.NotEqual("LocalPush.0", args[3]);

            // Both bounds are set to the hour twelve hours from now. For example, at 9:xx both
            // become 21, so the current hour falls outside them and no second push call is made.
            settings.MinHour = settings.MaxHour = (DateTime.Now.Hour + 12) % 24; // outside prime time: no push
            push.CreateRandomPushInHour(LocalPushIDs.Second, 24);
            // CancelAllPush adds six calls, making seven in all, and the last of them carries the
            // single argument 6.
            push.CancelAllPush();
            Assert.Equal(1 + 6, AndroidJavaClass.Calls.Count);
            Assert.Equal(new object[] { 6 }, AndroidJavaClass.Calls[6].Args);

            // A player five hours east of UTC: a delayed push keeps to prime time in the player's own hours.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // "Etc/GMT-5" is UTC+5, because the sign in Etc zone names is inverted.
            // ClearCachedData makes DateTime.Now use the new zone.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT-5");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // The allowed hour is the local hour 90 minutes from now, so a push delayed by 90
                // minutes lands inside it and is sent as the eighth call, with arguments starting
                // { 3, 90L }.
                settings.MinHour = settings.MaxHour = DateTime.Now.AddMinutes(90).Hour;
                push.CreateRandomPush(LocalPushIDs.Third, 90);
                Assert.Equal(8, AndroidJavaClass.Calls.Count);
                Assert.Equal(new object[] { 3, 90L }, AndroidJavaClass.Calls[7].Args[..2]);
            }
            finally
            {
                // The variable and the zone cache are restored even when an assert fails, so later
                // tests see the original zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// Binds the platform services in a fixed order: the data service, A/B tests, the
        /// UnloadLevel signal, the level manager, the language signal, localization, settings and
        /// stepping, followed by the test's extra bindings last.
        /// </summary>
        public class PlatformInstaller : MonoInstaller
        {
            public Action<DiContainer> Bindings;

            /// <summary>Every scene but GameOver: the game's store for everyone.</summary>
            public Action<DiContainer> DataService = c => c.Bind<IDataService>().To<DictionaryDataService>().AsSingle();

            public override void InstallBindings()
            {
                DataService(Container);
                Container.Bind<AbTestManager>().AsSingle();
                Container.DeclareSignal<UnloadLevel>();
                Container.Bind<LevelManager>().AsSingle();
                Container.DeclareSignal<LocalizationSignal.OnLanguageChanged>();
                Container.BindInterfacesAndSelfTo<LocalizationManager>().AsSingle();
                // Because of NonLazy, GameSettings is created when the container is built, even in
                // tests that never resolve it.
                Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();
                Container.BindInterfacesAndSelfTo<StepablesManager>().AsSingle();
                Bindings?.Invoke(Container);
            }
        }

        /// <summary>
        /// Plain object with one string field and one int field, used to check that objects survive
        /// the data service and a relaunch.
        /// </summary>
        [Serializable]
        public class Probe
        {
            public string Name;
            public int Dublons;
        }

        /// <summary>
        /// Counts its Step and LateStep calls, and reports the public Paused field as IsPaused so a
        /// test can stop both counts.
        /// </summary>
        public class CountingStepable : IStepable, ILateStepable
        {
            public int Steps;
            public int LateSteps;
            public bool Paused;

            public bool IsPaused => Paused;

            public void Step() => Steps++;

            public void LateStep() => LateSteps++;
        }
    }
}
