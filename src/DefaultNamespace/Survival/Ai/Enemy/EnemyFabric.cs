/*
 * Spawns enemies and keeps a registry of their managers, keyed by the Unity instance ID of each
 * enemy object. Create instantiates the prefab for a model uid through Zenject and places it under
 * a shared "Enemies" parent made in Initialize. It then attaches a disabled drop container and a
 * health bar, builds the manager for the requested TypeManager, registers it and starts it.
 * Destroy is reached from the base enemy death path and from the drop container's OnDestroy event;
 * it counts a kill, removes the bar and calls Clear on the manager. DestroyAllEnemies empties the
 * registry without counting kills.
 */
using System;
using System.Collections.Generic;
using DamageSystem.HealthBar;
using DamageSystem.HelthBar;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DefaultNamespace.Survival.Ai.Enemy.ZombieAI;
using DefaultNamespace.Survival.Ai.Enemy.ZombieCommando;
using DefaultNamespace.Survival.Ai.Enemy.ZombieCommandoOnRaft;
using DefaultNamespace.Survival.Ai.Enemy.ZombieSoldier;
using DefaultNamespace.Survival.Ai.Enemy.ZombieSwimmerAI;
using DefaultNamespace.Survival.Ai.Enemy.ZombieSwimmerOnRaft;
using DefaultNamespace.Survival.Ai.EnemyShark;
using Statistics.Signals;
using Survival.Ai.Enemy;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.Survival.Ai.Enemy
{
    public class EnemyFabric : IInitializable
    {
        private readonly UIModelEnemy _modelEnemy;
        private readonly EnemyModels _enemyModels;
        private readonly HealthBarManager _barManager;
        private readonly DiContainer _di;
        private readonly StatisticsInc _statisticsInc;
        private readonly DropContainerManager _containerManager;
        /// <summary>
        /// Keyed by GameObject.GetInstanceID(); BaseEnemyManager.OnDie and the container callback
        /// both pass that same key to Destroy.
        /// </summary>
        private Dictionary<int, BaseEnemyManager> _enemies;
        private readonly EnemyDestroy _enemyDestroy;
        private Transform _parent;

        public EnemyFabric(UIModelEnemy modelEnemy, EnemyModels enemyModels, HealthBarManager barManager,
            DiContainer di, StatisticsInc statisticsInc,
            DropContainerManager containerManager, EnemyDestroy enemyDestroy)
        {
            _modelEnemy = modelEnemy;
            _enemyModels = enemyModels;
            _di = di;
            _barManager = barManager;
            _statisticsInc = statisticsInc;
            _containerManager = containerManager;
            _enemyDestroy = enemyDestroy;
            _enemies = new Dictionary<int, BaseEnemyManager>();
        }

        /// <summary>
        /// Zenject calls this through IInitializable. If Create ran before it, _parent would still
        /// be null and SetParent would leave enemies at the scene root.
        /// </summary>
        public void Initialize()
        {
            CreateParent();
        }

        private void CreateParent()
        {
            _parent = new GameObject("Enemies").transform;
        }

        /// <summary>
        /// The shorter overloads default position and rotation to Vector3.zero.
        /// </summary>
        public BaseEnemyManager Create(string uid, TypeManager typeManager)
        {
            return Create(uid, typeManager, Vector3.zero, Vector3.zero);
        }

        public BaseEnemyManager Create(string uid, TypeManager typeManager, Vector3 point)
        {
            return Create(uid, typeManager, point, Vector3.zero);
        }

        public BaseEnemyManager Create(string uid, TypeManager typeManager, Vector3 point, Vector3 angle)
        {
            // InstantiatePrefab injects the new object's components; the prefab comes from
            // UIModelEnemy and the stats from EnemyModels, both under the same uid.
            var newEnemy = _di.InstantiatePrefab(_modelEnemy.Get(uid));
            newEnemy.SetActive(true);
            newEnemy.transform.position = point;
            newEnemy.transform.eulerAngles = angle;

            newEnemy.transform.SetParent(_parent);
            newEnemy.tag = "Enemy";
            newEnemy.layer = LayerMask.NameToLayer("Enemy");


            var model = _enemyModels.Get(uid);
            var manager = GetManager(typeManager);
            var bar = _barManager.Create(newEnemy);

            // The container stays disabled until death or a pickable step enables it; it is
            // injected by hand because AddComponent bypasses Zenject.
            var container = newEnemy.AddComponent<DropContainerComponent>();
            container.Type = DropContainerManager.Container.ContainerType.Enemy;
            container.Uid = model.ContainerId;
            _di.Inject(container);
            container.enabled = false;

            _containerManager.CreateContainer(newEnemy);

            // When the container is destroyed, the enemy is removed from the registry by instance
            // ID.
            container.OnDestroy += () => { Destroy(newEnemy.GetInstanceID()); };
            // The order matters: Initialiaze fills the components and subscribes, registering lets
            // GetManager find the enemy, and StartEnemy comes last because it may fire signals and
            // start actions right away.
            manager.Initialiaze(newEnemy, model, bar);
            _enemies.Add(newEnemy.GetInstanceID(), manager);
            Debug.Log("create");
            manager.StartEnemy();


            return manager;
        }

        /// <summary>
        /// The kill statistic fires before any lookup. An id not in the registry makes the indexer
        /// on the next line throw KeyNotFoundException, which the catch logs, so the ContainsKey
        /// branch is reached only for registered ids.
        /// </summary>
        public void Destroy(int uid)
        {
            try
            {
                _statisticsInc.Fire("player.enemyKills");
                _barManager.Remove(_enemies[uid].GetObject);
                if (_enemies.ContainsKey(uid))
                {
                    _enemies[uid].Clear();
                    _enemies.Remove(uid);
                }
            }
            catch (KeyNotFoundException e)
            {
                Debug.Log("[EnemyFabric.Destroy] Not key " + e.Message);
            }
        }

        /// <summary>
        /// Fires EnemyDestroy for each enemy but, unlike Destroy, sends no kill statistic. The
        /// dictionary is cleared after the loop because foreach does not allow removal during
        /// iteration.
        /// </summary>
        public void DestroyAllEnemies()
        {
            foreach (var enemy in _enemies)
            {
                _barManager.Remove(enemy.Value.GetObject);
                _enemyDestroy.Fire(enemy.Value);
                enemy.Value.Clear();
            }
           
            _enemies.Clear();
        }

        public BaseEnemyManager GetManager(int uid)
        {
            BaseEnemyManager result;
            return _enemies.TryGetValue(uid, out result) ? result : null;
        }

        /// <summary>
        /// Returns the live dictionary, so a caller that changes it changes the registry.
        /// </summary>
        public Dictionary<int, BaseEnemyManager> GetManagers()
        {
            return _enemies;
        }

        /// <summary>
        /// Compares the model Uid without the instance ID, so it is true if any registered enemy
        /// was built from that model.
        /// </summary>
        public bool HasManager(string uid)
        {
            foreach (var enemy in _enemies)
            {
                Debug.Log(enemy.Value.GetTruncateUid + "," + uid);
                if (enemy.Value.GetTruncateUid.Equals(uid))
                    return true;
            }

            return false;
        }
        //Взависимости от введенного типа создает объект - наследник базового класса, ииметь его в виду при создании нового типа врага
        private BaseEnemyManager GetManager(TypeManager type)
        {
            BaseEnemyManager manager;
            switch (type)
            {
                case TypeManager.ZombieTutorial:
                    manager = new ManagerZombie();
                    break;
                case TypeManager.ZombieSwimmer:
                    manager = new ManagerSwimmer();
                    break;
                case TypeManager.ZombieSwimmerOnRaft:
                    manager = new ManagerSwimmerOnRaft();
                    break;
                case TypeManager.ZombieCommando:
                    manager = new ManagerCommando();
                    break;
                case TypeManager.ZombieCommandoOnRaft:
                    manager = new ManagerCommandoOnRaft();
                    break;
                case TypeManager.ZombieSoldier: 
                    manager = new ManagerZombieSoldier();
                    break;
                case TypeManager.Shark:
                    manager = new ManagerEnemyShark();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Не определено создание менеджера врага в EnemyFabric",
                        type, null);
            }

            _di.Inject(manager);
            return manager;
        }
    }
}
