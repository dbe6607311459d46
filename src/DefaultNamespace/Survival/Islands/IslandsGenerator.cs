/*
 * Owns the session's list of island managers. The constructor restores them from saved data, or
 * with nothing saved it creates three available random islands, and the whole list is saved
 * whenever the game pauses. Saving collects each manager's IslandModel into IslandModels under
 * ISLANDS_SAVE_KEY, but only while the active scene is "Game". Once the tutorial is done and fewer
 * than three islands remain, loading adds one locked island whose model waits on a game timer.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Utils;
using ModestTree;
using Quests.Signals;
using Statistics.Signals;
using Survival.Components;
using Survival.Controllers;
using UnityEngine.SceneManagement;
using Zenject;

namespace DefaultNamespace.Survival.Islands
{
    public partial class IslandsGenerator
    {
        /// <summary>
        /// Timer length passed to GameTimer.Start before a locked island becomes available.
        /// </summary>
        private const int TIME_ENABLE_ISLAND = 3600;
        public static string ISLANDS_SAVE_KEY = "islands.save.copy";
        private readonly IslandsFabric _fabric;
        private readonly GameTimer _gameTimer;
        private readonly IDataService _dataService;
        private readonly Installers.Pause _pause;
        private readonly PlayerManager _player;
        private readonly Installers.TutorialQuestStart _tutorialStart;
       
        private readonly StatisticsInc _statisticsInc;
        private List<IslandManager> _islandManagers = new List<IslandManager>();

        public IslandsGenerator(IslandsFabric fabric, IDataService dataService, Installers.Pause pause, GameTimer gameTimer,
            PlayerManager player, Installers.TutorialQuestStart tutorialStart, StatisticsInc statisticsInc)
        {
            _fabric = fabric;
            _dataService = dataService;
            _pause = pause;
            _gameTimer = gameTimer;
            _player = player;
            _tutorialStart = tutorialStart;
            _statisticsInc = statisticsInc;
            if (_islandManagers.IsEmpty())
            {
                // Load returns false only when no save exists, which triggers fresh generation.
                if (!Load())
                {
                    CreateIslands();
                }
            }

            _pause.Listen(OnPause);
        }

        private void CreateIslands()
        {
            
            CreateIsland(available: true);
            CreateIsland(available: true);
            CreateIsland(available: true);
            Save();
        }

        private void CreateIsland(bool available)
        { 
            // The manager is added before the timer starts, so Count - 1 below points at this new
            // island.
            _islandManagers.Add(_fabric.CreateRandomIsland(available));
            
            if (!available)
            {
                var timerId = _gameTimer.Start(TIME_ENABLE_ISLAND);
                UnityEngine.Debug.Log("Назначен timerId=" + timerId);
                _islandManagers[_islandManagers.Count - 1].GetModel().TimerId = timerId;
            }
        }

        public List<IslandManager> GetIslands()
        {
            return _islandManagers;
        }

        public bool Load()
        {
            if (!_dataService.Has(ISLANDS_SAVE_KEY))
            {
                return false;
            }

            var data = _dataService.GetObject<IslandModels>(ISLANDS_SAVE_KEY);
            
            foreach (var model in data.Models)
            {
                // Saved islands with no containers are dropped on load.
                if (!model.Containers.IsEmpty())
                {
                    _islandManagers.Add(_fabric.CreateFromModel(model));
                }
            }

            UnityEngine.Debug.Log("tutor done="+TutorDone());
            // Adds a single locked island per load; otherwise it waits for tutorial quests that
            // send the player to an island.
            if (_islandManagers.Count < 3 && TutorDone())
            {
                CreateIsland(available: false);
                Save();
            } else
            {
                _tutorialStart.Listen(OnQuestStart);
            }
            return true;
        }

        private void OnQuestStart(string name)
        {
            UnityEngine.Debug.Log("Quest start=" + name);
            // Acts only in the scene named "Game" and for the three island tutorial quests. The
            // first call that gets through starts island 0 and unsubscribes; other calls keep the
            // listener.
            if (SceneManager.GetActiveScene().name != "Game")
            {
                return;
            }
            
            if (name != "Tutorial36_IslandZombie" && name != "Tutorial37_FindBoxes" && name != "Tutorial38_ReturnToRaft")
            {
                return;
            }
           
            if (_islandManagers.Count > 0)
            {
                StartIsland(0);
            }
            else
            {
                _statisticsInc.Fire("click.return.raft");
            }
            _tutorialStart.Unlisten(OnQuestStart);
        }

        private bool TutorDone()
        {
            UnityEngine.Debug.Log(_player);
            return (_player.GetPlayerJson() != null && _player.GetPlayerJson().IsDoneTutorial);
        }

        public void Save()
        {
            // Outside the "Game" scene the managers' state is not saved.
            var scene = SceneManager.GetActiveScene();
            if (scene.name != "Game")
            {
                return;
            }
            var data = new IslandModels();
            foreach (var island in _islandManagers)
            {
                data.Models.Add(island.GetModel());
            }
            _dataService.SetObject(ISLANDS_SAVE_KEY, data);
            _dataService.Save();
        }

        private void OnPause(bool isPause)
        {
            if (isPause)
            {
                Save();
            }
        }

        public void StartIsland(int index)
        {
            // Out-of-range indexes are ignored.
            if (index < 0 || index >= _islandManagers.Count)
            {
                return;
            }
            _islandManagers[index].StartScene();
        }

        [System.Serializable]
        public class IslandModels
        {
            public List<IslandModel> Models = new List<IslandModel>();
        }
    }
}
