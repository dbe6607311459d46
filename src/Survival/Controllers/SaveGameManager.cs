/*
 * Saves and restores a survival run: stats, position, world and play time, inventory, buildings
 * and other managers' state. Load either builds a new game through Create, restores a stored
 * player, respawns a dead one, or sends them to the GameOver scene. Save copies live values into
 * the shared _playerJson and tells the builder, player, shark and statistics managers to save.
 * Saving happens from Tick once 15 real seconds have passed, on quit, on level unload and when the
 * tutorial finishes. Save reads _playerJson, so Load or Create has to set it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Containers.Controllers;
using Construct;
using Construct.Model;
using Containers.Models;
using DG.Tweening;
using InteractableTutorial;
using Installers;
using LoadLevelManager;
using LoadLevelManager.Signals;
using Observer;
using Observer.Interfaces;
using Other;
using Quests;
using Quests.Signals;
using Save.Models;
using Statistics;
using Statistics.Models;
using Statistics.Signals;
using Survival.Ai.Shark;
using Survival.MapEvents;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Survival.Controllers
{
    public partial class SaveGameManager : ITickable
    {
        #region Constructor

        private readonly ContainersFactory _containers;
        private readonly Builder _builder;
        private readonly IDataService _dataService;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly StatisticsInc _statisticsInc;
        private readonly StatisticsManager _statisticsManager;
        private readonly QuestManager _questManager;
        private readonly TutorialManager _tutorial;
        private readonly InteractableTutorialManager _interactable;
        private readonly TutorialStepDone _tutorialStepDone;
        private readonly LevelManager _levelManager;
        private readonly ObserverManager _observerManager;
        private readonly WorldTimeManager _worldTimeManager;
        private readonly PlayerManager _playerManager;
        private readonly UnloadLevel _unLoadLevel;
        private readonly MapEventsManager _eventsManager;
        private readonly SharkManager _sharkManager;
        private readonly QuestSignals _questSignals;
        private readonly TutorialDone _tutorialDone;
        private readonly Constructions _constructions;
        private readonly StartIngridients _startIngredients;
        private readonly Items _items;
        /// <summary>
        /// Backpack container, assigned only in LoadSavedItems; LoadTutorialItems uses it, so
        /// LoadSavedItems must run before it.
        /// </summary>
        private CellContainer _inventory;

        public SaveGameManager(ContainersFactory containers, Builder builder, IDataService dataService,
            Constructions constructions, List<Status> stats, StartIngridients startIngredients,
            StatisticsAdd statisticsAdd, StatisticsInc statisticsInc, StatisticsManager statisticsManager,
            QuestManager questManager, TutorialManager tutorial, InteractableTutorialManager interactable,
            TutorialStepDone tutorialStepDone, LevelManager levelManager, ObserverManager observerManager,
            WorldTimeManager worldTimeManager, PlayerManager playerManager, UnloadLevel unLoadLevel,
            MapEventsManager eventsManager, SharkManager sharkManager, QuestSignals questSignals,
            TutorialDone tutorialDone, Items items)
        {
            _containers = containers;
            _builder = builder;
            _dataService = dataService;
            _constructions = constructions;
            _startIngredients = startIngredients;
            // Starting the autosave clock here puts the first Tick save 15 seconds after
            // construction.
            _previous = Time.realtimeSinceStartup;
            _statisticsAdd = statisticsAdd;
            _statisticsInc = statisticsInc;
            _statisticsManager = statisticsManager;
            _questManager = questManager;
            _tutorial = tutorial;
            _interactable = interactable;
            _tutorialStepDone = tutorialStepDone;
            _levelManager = levelManager;
            _observerManager = observerManager;
            _worldTimeManager = worldTimeManager;
            _playerManager = playerManager;
            _unLoadLevel = unLoadLevel;
            _eventsManager = eventsManager;
            _sharkManager = sharkManager;
            _items = items;
            _questSignals = questSignals;
            _tutorialDone = tutorialDone;

            // A static event, so quitting the app saves even without a level unload.
            SurvivalInstaller.OnQuit += SurvivalInstallerOnOnQuit;
            _worldTime = _observerManager.GetObserver<float>("WorldTime");
            _totalPlayerTime = _observerManager.GetObserver<float>("TotalPlayerTime");
            _unLoadLevel.Listen(Dispose);
            // First throws if no Status has this Uid, so stats must contain Health, Hunger and
            // Thirst.
            _health = stats.First(x => x.Uid == "Health");
            _hunger = stats.First(x => x.Uid == "Hunger");
            _thirst = stats.First(x => x.Uid == "Thirst");
        }

        private void Dispose()
        {
            Save();
            _unLoadLevel.Unlisten(Dispose);
        }

        private void SurvivalInstallerOnOnQuit()
        {
            Save();
        }

        /// <summary>
        /// Unsubscribing the stored delegate makes this run once; setting the flag before saving
        /// lets this Save also save the tutorial build.
        /// </summary>
        private void TutorialOnDone()
        {
            _playerJson.IsDoneTutorial = true;
            Save();
            _tutorialDone.Unlisten(_stepDone);
        }

        #endregion

        #region UserInformation

        /// <summary>
        /// Real time of the last save; Tick measures the autosave interval from it.
        /// </summary>
        private double _previous;
        public bool HasSave => _dataService.GetBool("SaveGameIs");
        private bool HasIngredients => _dataService.GetBool("IngredientsIs");
        private PlayerJson _playerJson;
        /// <summary>
        /// Kept in a field so the same delegate instance can later be removed from the
        /// tutorial-done signal.
        /// </summary>
        private Action _stepDone;
        private Observer.Interfaces.IObserver<float> _worldTime;
        private Observer.Interfaces.IObserver<float> _totalPlayerTime;
        private readonly Status _health;
        private readonly Status _hunger;
        private readonly Status _thirst;

        #endregion

        #region Fields

        public PlayerJson GetPlayer()
        {
            return _playerJson;
        }

        public void Save()
        {
            Debug.Log("Save");
            _builder.Save();
            // The tutorial build is saved only once the tutorial is finished.
            if (_playerJson.IsDoneTutorial)
            {
                _builder.SaveTutorial();
            }

            // Position is read only in the Game scene; elsewhere the stored position stays
            // unchanged.
            if (SceneManager.GetActiveScene().name == "Game")
            {
                var movement = UnityEngine.Object.FindObjectOfType<Movement>();
                // A player more than 50 units from the origin is stored one unit above a free raft
                // section. For example, (60,0,0) has magnitude 60 and is moved. (30,0,40) has
                // magnitude exactly 50 and keeps its position.
                if (movement.transform.position.magnitude > 50)
                {
                    _playerJson.Position = _builder.GetFreeSectionAir(Air.Ground, Air.Center) + Vector3.up;
                }
                else
                {
                    _playerJson.Position = movement.transform.position;
                }

                _builder.Save();
            }

            _playerJson.Health = _health.Value;
            _playerJson.Hunger = _hunger.Value;
            _playerJson.Thirst = _thirst.Value;
            _playerJson.HealthStep = _health.CurrentAlertStep;
            _playerJson.HungerStep = _hunger.CurrentAlertStep;
            _playerJson.ThirstStep = _thirst.CurrentAlertStep;
            _playerJson.HungerTimer = _hunger.Timer;
            _playerJson.ThirstTimer = _thirst.Timer;
            _playerJson.CurrentWorldTime = _worldTime.Value;
            _playerJson.TotalPlayerTime = _totalPlayerTime.Value;

            _playerManager.Save();
            _sharkManager.Save();
            _statisticsManager.SaveLocal();
            _dataService.SetString("Save.Version", Application.version);
            // Any save, manual or timed, restarts the 15-second autosave window.
            _previous = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Unlike Save, this always stores the raft spot whatever the scene or distance. It also
        /// skips timers, world and play time, the tutorial build and the version key.
        /// </summary>
        public void SaveOnSafePlace()
        {
            _builder.Save();
            _playerJson.Position = _builder.GetFreeSectionAir(Air.Ground, Air.Center) + Vector3.up;
            _playerJson.Health = _health.Value;
            _playerJson.Hunger = _hunger.Value;
            _playerJson.Thirst = _thirst.Value;
            _playerJson.HealthStep = _health.CurrentAlertStep;
            _playerJson.HungerStep = _hunger.CurrentAlertStep;
            _playerJson.ThirstStep = _thirst.CurrentAlertStep;
            _playerManager.Save();
            _sharkManager.Save();
            _statisticsManager.SaveLocal();
            _previous = Time.realtimeSinceStartup;
        }

        public void RemoveAllContainers()
        {
            _playerJson.Containers = new List<StorageJson>();
        }

        /// <summary>
        /// New players get a freshly built game that is saved at once. Returning players are
        /// restored, respawned or sent to GameOver.
        /// </summary>
        public void Load()
        {
            if (_playerManager.IsNewPlayer)
            {
                Create();

                // Create can take IsDoneTutorial from earlier stored data through LoadSavedItems.
                // A player who already finished the tutorial gets the tutorial build and two
                // starter tools.
                if (_playerJson.IsDoneTutorial)
                {
                    _builder.LoadTutorial();
                    LoadTutorialItems();
                }

                Save();
            }
            else
            {
                _playerJson = _playerManager.GetPlayerJson();

                if (!_playerJson.IsDie)
                {
                    Loading();
                }
                else
                {
                    // RespawnType None means the death is final. The early return skips setting
                    // the world time.
                    switch (_playerJson.RespawnType)
                    {
                        case RespawnType.None:
                            _levelManager.LoadScene("GameOver");
                            return;
                        default:
                            Respawn();
                            break;
                    }
                }

                _worldTimeManager.SetTime(_playerJson);
            }
        }

        private void LoadTutorialItems()
        {
            // FindFirstEmpty is called each time, so the two tools land in successive empty cells.
            _inventory.Put(_inventory.FindFirstEmpty(), _items.Get("WoodenSpear").Uid, 1);
            _inventory.Put(_inventory.FindFirstEmpty(), _items.Get("Fishingrod").Uid, 1);
        }

        /// <summary>
        /// Restores position, stats, alert steps and timers from _playerJson, then loads the quest,
        /// tutorial, builder and interactable managers.
        /// </summary>
        public void Loading()
        {
            if (SceneManager.GetActiveScene().name == "Game")
            {
                var movement = UnityEngine.Object.FindObjectOfType<Movement>();
                movement.transform.position = _playerJson.Position;
            }

            _health.SetValue(_playerJson.Health);
            _hunger.SetValue(_playerJson.Hunger);
            _thirst.SetValue(_playerJson.Thirst);
            _health.CurrentAlertStep = _playerJson.HealthStep;
            _hunger.CurrentAlertStep = _playerJson.HungerStep;
            _thirst.CurrentAlertStep = _playerJson.ThirstStep;
            // A stored timer of zero or less restarts the full period.
            _hunger.Timer = _playerJson.HungerTimer <= 0 ? _hunger.Period : _playerJson.HungerTimer;
            _thirst.Timer = _playerJson.ThirstTimer <= 0 ? _thirst.Period : _playerJson.ThirstTimer;

            _questManager.Load();
            _tutorial.Load();
            _builder.Load();
            _interactable.Load();
            _statisticsInc.Fire("player.gameLaunch");
        }

        /// <summary>
        /// Refills every stat and timer. A Video respawn also restocks the inventory. The player is
        /// then placed on the raft and the game saved.
        /// </summary>
        private void Respawn()
        {
            _health.SetValue(_health.Maximum);
            _hunger.SetValue(_hunger.Maximum);
            _thirst.SetValue(_thirst.Maximum);
            _thirst.Timer = _thirst.Period;
            _hunger.Timer = _hunger.Period;

            if (_playerJson.RespawnType == RespawnType.Video)
            {
                LoadSavedItems();
                LoadTutorialItems();
            }

            // Cleared before the closing Save, so the next Load treats the player as alive.
            _playerJson.IsDie = false;
            _playerJson.RespawnType = RespawnType.None;

            _builder.Load();
            _questManager.Load();
            _tutorial.Load();
            _interactable.Load();
            var movement = UnityEngine.Object.FindObjectOfType<Movement>();
            movement.transform.position = _builder.GetFreeSectionAir(Air.Ground, Air.Center) + Vector3.up;
            _statisticsInc.Fire("player.gameLaunch");

            Save();
        }

        /// <summary>
        /// Builds the 5-cell belt and the 20-cell backpack. The backpack gets starting ingredients,
        /// then items carried over in stored Player.Data, and the belt gets its own starting set.
        /// SavedItems is then emptied so the carried items are not handed out twice.
        /// </summary>
        private void LoadSavedItems()
        {
            var belt = _containers.Cell(new Storage.Settings {Uid = "Belt", Size = 5});
            _inventory = _containers.Cell(new Storage.Settings {Uid = "Backpack", Size = 20});

            int inventoryStartIndex = 0;
            // Finds the first empty backpack cell; if every cell is filled the index stays 0.
            for (int i = 0; i < _inventory.Storage.Cells.Length; i++)
            {
                var cell = _inventory.Storage.Cells[i];
                if (cell.Thing == null)
                {
                    inventoryStartIndex = i;
                    break;
                }
            }

            foreach (var ingredient in _startIngredients.Backpack)
            {
                // Post-increment moves each item to the next cell. With a start of 2 and three
                // ingredients they fill cells 2, 3 and 4, and carried items begin at 5.
                _inventory.Put(inventoryStartIndex++, ingredient.Thing, ingredient.Amount);
            }

            // Null when no earlier player data exists; tutorial flag and level then stay as they
            // are, and Dublon becomes 0.
            var player = _dataService.GetObject<PlayerJson>("Player.Data");
            if (player != null)
            {
                _playerJson.IsDoneTutorial = player.IsDoneTutorial;
                if (player.SavedItems != null)
                {
                    // Level is copied only when a SavedItems list is present.
                    _playerJson.Level = player.Level;
                    foreach (var ingredient in player.SavedItems)
                    {
                        if (!UnnecessaryThing(ingredient.Thing.Uid))
                        {
                            // Only the Uid is kept; a new ThingType is built from it.
                            _inventory.Put(inventoryStartIndex++, new ThingType(ingredient.Thing.Uid),
                                ingredient.Amount);
                        }
                    }
                }
            }


            for (int i = 0; i < _startIngredients.Belt.Length; i++)
            {
                var ingredient = _startIngredients.Belt[i];
                // Belt ingredients go to cells 0 upward by their array index.
                belt.Put(i, ingredient.Thing, ingredient.Amount);
            }

            _playerJson.SavedItems = new List<Ingredient>();
            _playerJson.Dublon = player != null ? player.Dublon : 0;
        }

        /// <summary>
        /// Exact, case-sensitive match against a fixed list; true keeps the item out of the
        /// carried-over inventory.
        /// </summary>
        bool UnnecessaryThing(string uid)
        {
            var deleteUids = new[]
            {
                "PumpkinSeed", "Candle", "Pumpkin", "ChristmasToyStar", "ChristmasToyRed", "ChristmasToyYellow",
                "ChristmasToyBlue", "TreeCone", "Garland"
            };

            foreach (var deleteUid in deleteUids)
            {
                if (deleteUid == uid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses real time, so autosave continues while Time.timeScale is 0. Each save resets
        /// _previous, so this fires roughly every 15 seconds and adds 15 to the game-time
        /// statistic.
        /// </summary>
        public void Tick()
        {
            if (Time.realtimeSinceStartup - _previous > 15)
            {
                _statisticsAdd.Fire("player.gameTime", 15);
                Save();
            }
        }

        /// <summary>
        /// Maps raft cell (x,z) to grid X = 15 + 2x and Y = 15 + 2z on layer 0. For example, (1,2)
        /// becomes grid (17,19) at world position (1,0,2).
        /// </summary>
        private void CreateThatchFoundation(Construction foundation, int xPos, int zPos)
        {
            _builder.Create(new Section
            {
                Uid = Guid.NewGuid().ToString(),
                Element = foundation.Uid,
                X = 15 + 2 * xPos,
                Y = 15 + 2 * zPos,
                Z = 0,
                Position = new Vector3(xPos, 0f, zPos),
                Orientation = Air.Ground
            }, foundation);
        }

        /// <summary>
        /// Builder state is loaded first, then a 3 by 3 block of thatch foundations is added,
        /// covering grid X and Y values 15, 17 and 19.
        /// </summary>
        private void CreateStartingRaft()
        {
            var foundation = _constructions.Find("ThatchFoundation");
            _builder.Load();
            for (int x = 0; x < 3; x++)
            {
                for (int z = 0; z < 3; z++)
                {
                    CreateThatchFoundation(foundation, x, z);
                }
            }
        }

        /// <summary>
        /// Resets tutorial, quest, event and local statistics state, then makes a new player with
        /// full stats, zero alert steps and full timers. It also creates a shark with no bites,
        /// stocks the inventory and builds the starting raft.
        /// </summary>
        public void Create()
        {
            _interactable.Clear();
            _questManager.Clear();
            _eventsManager.Clear();
            _statisticsManager.ClearLocal();
            _playerJson = _playerManager.Create();
            _playerJson.Health = _health.Maximum;
            _playerJson.Hunger = _hunger.Maximum;
            _playerJson.Thirst = _thirst.Maximum;
            _playerJson.HealthStep = 0;
            _playerJson.HungerStep = 0;
            _playerJson.ThirstStep = 0;
            _hunger.Timer = _hunger.Period;
            _thirst.Timer = _thirst.Period;
            var shark = _sharkManager.Create();
            shark.BitesCount = 0;
            LoadSavedItems();
            _worldTimeManager.SetTime(_playerJson);
            CreateStartingRaft();

            // Before the tutorial is finished, the player gets 100 Dublon and a collider barrier
            // is placed at grid (16,16). The barrier is removed when the tutorial-done signal
            // fires.
            if (!_playerJson.IsDoneTutorial)
            {
                _playerJson.Dublon = 100;
                var barrier = _constructions.Find("ColliderBarrier");
                var construction = _builder.Create(new Section
                {
                    Uid = Guid.NewGuid().ToString(),
                    Element = "ColliderBarrier",
                    X = 16,
                    Y = 16,
                    Z = 0,
                    Position = new Vector3(2.27f, -0.159f, 2.588f),
                    Orientation = Air.Center
                }, barrier);
                _stepDone = () =>
                {
                    // Guards the case where the builder returned null for the barrier.
                    if (construction != null)
                    {
                        _builder.RemoveObject(construction.Uid);
                    }

                    TutorialOnDone();
                };
                _tutorialDone.Listen(_stepDone);
            }
            else
            {
                _tutorial.Start();
            }

            _statisticsInc.Fire("player.gameLaunch");
            var launches = _statisticsManager.GetGlobalEntry("player.gameLaunch");
            // Once a global launch count exists, the Look tutorial step fires after 0.5 seconds;
            // the true argument makes the delay ignore time scale.
            if (launches != null && launches.Count > 0)
            {
                DOVirtual.DelayedCall(0.5f, () => _tutorialStepDone.Fire("Look"), true);
            }
        }

        #endregion
    }
}
