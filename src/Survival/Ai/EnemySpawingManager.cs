/*
 * Schedules enemies for the raft level. The shark is created at start and recreated
 * TIME_TO_RESURRECT_SHARK seconds after SharkRestart, which is called on its death or pickup. Once
 * the tutorial is done, a wave spawns every TIME_TO_NEXT_ATTACK seconds, sized from a fixed table:
 * either a lone zombie coming from a ring around the build or a BigRaft carrying several zombies.
 * Timed work runs in Step, which skips everything while paused; quest "06" creates a tutorial raft
 * and is deferred to Step if it arrives during a pause. The island class only forwards pausing and
 * creation.
 */
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy;
using LoadLevelManager.Signals;
using Quests.Signals;
using Spreadsheets.Stepables;
using Survival.Ai.Vehicles;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using Zenject;
using EnemyFabric = DefaultNamespace.Survival.Ai.Enemy.EnemyFabric;

namespace Survival.Ai
{
    /// <summary>
    /// Manager creation enemies logic
    /// </summary>
    public class EnemySpawingManager : IInitializable, IStepable
    {
        /// <summary>
        /// IsPaused and _isPause both hold the last pause state, and Step checks each.
        /// </summary>
        public bool IsPaused { get; private set; }
        /// <summary>
        /// Position in _amountEnemyForSpawn of the next wave.
        /// </summary>
        private int _indexForSelectSpawn;
        private readonly EnemyFabric _enemyFabric;
        private readonly QuestSignals _questSignals;
        private readonly VehiclesSpawingManager _vehiclesSpawing;
        private readonly Installers.Pause _pauseInGame;
        private readonly GetPickable _getPickable;
        private readonly Builder _builder;
        private readonly PlayerManager _playerManager;
        private readonly TutorialDone _tutorialDone;
        private readonly UnloadLevel _unloadLevel;
        private const float TIME_TO_RESURRECT_SHARK = 7f;
        /// <summary>
        /// Time at which a missing shark is recreated, or -1 when none is pending.
        /// </summary>
        private float _timeFindShark;
        /// <summary>
        /// Time to create attack by zombie
        /// </summary>
        private const float TIME_TO_NEXT_ATTACK = 900f;
        /// <summary>
        /// Time of the next wave; 0 keeps waves off until the tutorial is done.
        /// </summary>
        private float _timeAttack = 0f;
        private bool _isPause;
        /// <summary>
        /// Set when the tutorial quest arrives during a pause, so Step creates the raft later.
        /// </summary>
        private bool _needCreateZombieTutorialRaft;
        
        /// <summary>
        /// Zombies per wave, used in order and restarted from the first of the 26 entries after the
        /// last. A value of 1 means a lone zombie; larger values mean a raft with that many riders.
        /// </summary>
        private readonly int[] _amountEnemyForSpawn = new []{ 1, 1, 2, 2, 2, 3, 2, 4, 3, 4, 2, 5, 
            1, 1, 1, 2, 3, 4, 5, 5, 5, 5, 5, 5, 5, 5};
        public EnemySpawingManager(EnemyFabric enemyFabric, QuestSignals questSignals, 
            VehiclesSpawingManager vehiclesSpawing, Installers.Pause pauseInGame, GetPickable getPickable,
            Builder builder, PlayerManager playerManager, TutorialDone tutorialDone, UnloadLevel unloadLevel)
        {
            _questSignals = questSignals;
            _vehiclesSpawing = vehiclesSpawing;
            _pauseInGame = pauseInGame;
            _getPickable = getPickable;
            _builder = builder;
            _playerManager = playerManager;
            _tutorialDone = tutorialDone;
            _unloadLevel = unloadLevel;
            _enemyFabric = enemyFabric;
            Listen();

            // A player who finished the tutorial gets the first wave 900 seconds after
            // construction; others wait for OnTutorialDone.
            if (_playerManager.GetPlayerJson() != null && _playerManager.GetPlayerJson().IsDoneTutorial)
                _timeAttack = Time.time + TIME_TO_NEXT_ATTACK;
            else
                _timeAttack = 0;
            _tutorialDone.Listen(OnTutorialDone);
            _timeFindShark = -1;
        }

        private void OnTutorialDone()
        {
            // Unsubscribing at once means the wave timer is started only once from here.
            _tutorialDone.Unlisten(OnTutorialDone);
            _timeAttack = Time.time + TIME_TO_NEXT_ATTACK;
        }

        public void Initialize()
        {
            // Zenject calls Initialize after construction, and the first shark is made here.
            CreateShark();
        }

        public void CreateShark()
        {
            // Returns while a manager with id "Shark" exists, so repeated calls never create a
            // second shark.
            if(_enemyFabric.HasManager("Shark")) return;
            Debug.Log("CREATE SHARK");
            _enemyFabric.Create("Shark", TypeManager.Shark, Vector3.zero);
        }

        private void Listen()
        {
            _pauseInGame.Listen(OnPauseInGame);
            _questSignals.Awake.Listen(InitialiazeZombieRaft);
            _getPickable.Listen(PickUp);
            _unloadLevel.Listen(UnloadLevel);
        }

        private void UnloadLevel()
        {
            _enemyFabric.DestroyAllEnemies();
        }

        private void PickUp(string uid)
        {
            // A pickup with uid "Shark" schedules a replacement, the same as the shark's death.
            if (uid.Equals("Shark"))
                SharkRestart();
        }

        public void SharkRestart()
        {
            // For example, a call at time 100 lets Step recreate the shark from 107 onward.
            _timeFindShark = Time.time+TIME_TO_RESURRECT_SHARK;
        }
        
        /// <summary>
        /// Pausing all enemies 
        /// </summary>
        /// <param name="isPause"></param>
        private void OnPauseInGame(bool isPause)
        {
            // All created enemies are paused or resumed together.
            var dictionaryValues = _enemyFabric.GetManagers();
            foreach (var managerEnemy in dictionaryValues)
            {
                if (isPause)
                    managerEnemy.Value.Pause();
                else
                    managerEnemy.Value.Resume();
            }
            IsPaused = isPause;
            _isPause = isPause;
        }

        private void InitialiazeZombieRaft(string questName)
        {
            // Only quest names ending in "06" start the tutorial raft.
            if (!questName.Substring(questName.Length - 2).Equals("06")) return;
            
            // During a pause, creation is deferred to the first Step after the pause ends.
            if (!IsPaused)
            {   
                CreateZombieTutorialRaft();
                _needCreateZombieTutorialRaft = false;
            }
            else
                _needCreateZombieTutorialRaft = true;
        }

        /// <summary>
        /// Create tutorial raft for zombie
        /// </summary>
        private void CreateZombieTutorialRaft()
        {
            // At most one tutorial zombie exists, so a second request is ignored.
            if(_enemyFabric.HasManager("ZombieTutorial")) return;
            
            VehicleManager raft = _vehiclesSpawing.CreateRaft("Raft");
            BaseEnemyManager zombie = _enemyFabric.Create("ZombieTutorial", TypeManager.ZombieTutorial, 
                Vector3.zero, new Vector3(0, 90, 0));
            // The zombie sits at height 0.086, the same height used for the BigRaft seats.
            raft.SetPassenger(zombie.GetObject, new Vector3(0, 0.086f));
            raft.StartMove();
        }

        /// <summary>
        /// Every time creating attack for different point
        /// </summary>
        public void Step()
        {
            // While paused, nothing is spawned; timers that expire during the pause fire on the
            // first unpaused step.
            if(IsPaused) return;
            if (_needCreateZombieTutorialRaft)
            {
                _needCreateZombieTutorialRaft = false;
                CreateZombieTutorialRaft();
            }
            // If the shark still exists when the time is reached, the pending time stays and is
            // checked again each step. After a respawn the method returns, so no wave starts in
            // the same step.
            if (_timeFindShark != -1 && Time.time >= _timeFindShark && !_enemyFabric.HasManager("Shark"))
            {
                _timeFindShark = -1;
                CreateShark();
                return;
            }
            if (_timeAttack != 0 && Time.time >= _timeAttack && !_isPause)
            {
                // The next wave is timed from now rather than from the missed deadline, so a late
                // step causes no catch-up waves.
                _timeAttack = Time.time + TIME_TO_NEXT_ATTACK;
                CreateAttack();
            }                
        }

        /// <summary>
        /// Createing attack 
        /// </summary>
        private void CreateAttack()
        {
            Debug.Log("create attack");
            if (_amountEnemyForSpawn[_indexForSelectSpawn] > 0)
            {
                CreateAttackForAmountEnemies(_amountEnemyForSpawn[_indexForSelectSpawn]);
            }

            // The index advances even when a raft wave was dropped because a BigRaft is still out.
            _indexForSelectSpawn++;
            if (_indexForSelectSpawn >= _amountEnemyForSpawn.Length)
            {
                _indexForSelectSpawn = 0;
            }
        }
        
        /// <summary>
        /// Checking amount and if 1 then spawing zombie by him self 
        /// but if value is bigger then create one boat
        /// </summary>
        /// <param name="amount"></param>
        private void CreateAttackForAmountEnemies(int amount)
        {
            if (amount == 1)
            {
                // Int Random.Range returns 0 or 1, an even choice between swimmer and commando.
                int value = Random.Range(0, 2);
                
                if(value == 0)
                    _enemyFabric.Create("ZombieSwimmer", TypeManager.ZombieSwimmer, StartPoint(), new Vector3(0, 90, 0));
                else
                    _enemyFabric.Create("ZombieCommando", TypeManager.ZombieCommando, StartPoint(), new Vector3(0, 90, 0));
            }
            else
            {
                // Only one BigRaft at a time; if one is already in game, this wave is dropped.
                if(_vehiclesSpawing.IsVehicleAlreadyInGame("BigRaft")) return;
                
                VehicleManager raft = _vehiclesSpawing.CreateRaft("BigRaft");
                for (int i = 0; i < amount; i++)
                {
                    int value = Random.Range(0, 2);
                    BaseEnemyManager manager;
                    if(value == 0)
                        manager = _enemyFabric.Create("ZombieSwimmerOnRaft", TypeManager.ZombieSwimmerOnRaft, Vector3.zero, new Vector3(0, 90, 0));
                    else
                        manager = _enemyFabric.Create("ZombieCommandoOnRaft", TypeManager.ZombieCommandoOnRaft, Vector3.zero, new Vector3(0, 90, 0));
                    // Each rider gets the seat for its index among amount riders.
                    raft.SetPassenger(manager.GetObject, GetPosition(i, amount));
                }
                
                raft.StartMove();
            }
        }

        private Vector3 GetPosition(int pos, int amount)
        {
            // Seats are spread along the raft's z axis with x jittered in [-0.7, 0.7]. With 2
            // riders, z starts at -0.8 and 1.0, each plus up to 1.
            if (amount == 2)
            {
                if (pos == 0)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, -0.8f + Random.RandomRange(0f, 1f));
                else
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 1f+ Random.RandomRange(0f, 1f));
            }

            if (amount == 3)
            {
                // With 3 riders, seat 0 lies at z -0.8 to -0.5, seat 1 at 0.4 to 0.7, and seat 2
                // at 1.7 to 2.0, so the ranges do not overlap.
                if (pos == 0)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, -0.8f + Random.RandomRange(0.0f, 0.3f));
                
                if (pos == 1)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 0.4f + Random.RandomRange(0.0f, 0.3f));

                return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 1.7f + Random.RandomRange(0.0f, 0.3f));
            }
            
            if (amount == 4)
            {
                if (pos == 0)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, -0.8f + Random.RandomRange(0.0f, 0.2f));
                
                if (pos == 1)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 0.2f + Random.RandomRange(0.0f, 0.2f));
                
                if (pos == 2)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 1.2f + Random.RandomRange(0.0f, 0.2f));
                
                return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 2.2f + Random.RandomRange(0.0f, 0.2f));
            }

            if (amount == 5)
            {
                if (pos == 0)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, -0.8f + Random.RandomRange(0.0f, 0.1f));
                
                if (pos == 1)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, -0.1f + Random.RandomRange(0.0f, 0.1f));
                
                if (pos == 2)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 0.6f + Random.RandomRange(0.0f, 0.1f));
                
                if (pos == 3)
                    return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 1.3f + Random.RandomRange(0.0f, 0.1f));
                
                return new Vector3(Random.Range(-0.7f, 0.7f), 0.086f, 2.1f + Random.RandomRange(0.0f, 0.1f));

            }
            
            // Counts other than 2 to 5 get the center seat at z 1.
            return new Vector3(0, 0.086f, 1f);
        }
        
        /// <summary>
        /// Selecting start point
        /// </summary>
        /// <returns></returns>
        private Vector3 StartPoint()
        {
            // We take both recomennd and 4 and then it is always positive or equals recommenedDistance which is definetly bigger than max{x,y}
            float radius = _builder.GetRecommenedDistance() + 4;
            // The cast applies before multiplying: a radius of 10.7 gives 10 * 5 = 50 points and
            // an angle step of 2π/50 ≈ 0.126 radians.
            Vector3[] points = new Vector3[(int)radius*5];
            float step = Mathf.PI*2 / points.Length;
            for (int i = 0; i < points.Length; i++)
            {
                float angle = step * i;
                // Points lie on a horizontal circle around the origin at y -1.
                points[i] = new Vector3(Mathf.Cos(angle) * radius, -1, Mathf.Sin(angle) * radius);
            }
            // Int Random.Range excludes the upper bound, so the index stays within the array.
            int valuePoint = Random.Range(0, points.Length);
            return points[valuePoint];
        }
    }
    
    /// <summary>
    /// Island counterpart: pauses and resumes all enemies and forwards zombie creation to the
    /// factory, with no timers or waves.
    /// </summary>
    public class EnemySpawingManagerForIsland
    {
        private readonly EnemyFabric _enemyFabric;
        private readonly Installers.Pause _pauseInGame;
        private bool _isPause;

        public EnemySpawingManagerForIsland(EnemyFabric enemyFabric, Installers.Pause pauseInGame)
        {
            _enemyFabric = enemyFabric;
            _pauseInGame = pauseInGame;
            Listen();
        }
        
        private void Listen()
        {
            _pauseInGame.Listen(OnPauseInGame);
        }
        
        private void OnPauseInGame(bool isPause)
        {
            var dictionaryValues = _enemyFabric.GetManagers();
            foreach (var managerEnemy in dictionaryValues)
            {
                if (isPause)
                    managerEnemy.Value.Pause();
                else
                    managerEnemy.Value.Resume();
            }
            _isPause = isPause;
        }

        public BaseEnemyManager CreateZombieForIsland(string id, TypeManager type, Vector3 pos, Vector3 angle)
        {
            return _enemyFabric.Create(id, type, pos, angle);
        }
    }
}
