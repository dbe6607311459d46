/*
 * Builds IslandManager instances. Each one gets a new manager injected from the container, an
 * IslandModel filled with a random or fixed type, distance, position, containers and enemies, and
 * then a call to CreateIsland to spawn it. Positions lie on a 400-unit circle around the origin.
 * The angle is kept in _lastAngle across calls, so each new island lands further round than the
 * previous one. CreateFromModel skips generation and respawns a saved model.
 */
using System.Collections.Generic;
using Survival.Components;
using Survival.Controllers;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.Survival.Islands
{
    public partial class IslandsFabric
    {
        private const float RADIUS_EARTH = 400f;
        /// <summary>
        /// Running angle in radians; it grows on every placement attempt and is never reset.
        /// </summary>
        private float _lastAngle;
        private readonly DiContainer _di;
        private readonly IslandsEnvironmentObjects _environmentObjects;

        public IslandsFabric(DiContainer di,IslandsEnvironmentObjects environmentObjects)
        {
            _di = di;
            _environmentObjects = environmentObjects;
        }

        public IslandManager CreateRandomIsland(bool available)
        {
            var islandManager = new IslandManager();
            // Injection must come before CreateIsland because it fills every service the manager
            // uses.
            _di.Inject(islandManager);
            var type =GetRandomType();
            var model = new IslandModel(type, GetRandomDistance(type), GetRandomPosition(type));
            model.Containers = CreateRandomContainers(_environmentObjects.GetAvailableDropContainers(type),
                _environmentObjects.GetMaxDropPlacesForIsland(type));
            model.Enemies = CreateRandomEnemies(_environmentObjects.GetAvailableEnemies(),
                _environmentObjects.GetMaxEnemiesPlacesForIsland(type));
            model.Available = available;
            islandManager.CreateIsland(model);
            return islandManager;
        }

        private List<Enemy> CreateRandomEnemies(List<Enemy> availableEnemies, int maxPlaces)
        {
            Debug.Log("create island enemies");
            var enemies = new List<Enemy>();
            // Between 1 and maxPlaces enemies, inclusive. Picks may repeat, and the list holds the
            // same Enemy objects as the available list.
            var places = Random.Range(1, maxPlaces + 1);
            for (int i = 0; i < places; i++)
            {
                var enemy = new Enemy();
                enemy = availableEnemies[Random.Range(0, availableEnemies.Count)];
                enemies.Add(enemy);
            }
            return enemies;
        }

        private List<DropContainersForIsland> CreateRandomContainers(List<DropContainerComponent> availableDropContainers, int maxPlaces)
        {
            var containers = new List<DropContainersForIsland>();
            // One container when maxPlaces is below 2, otherwise 2 to maxPlaces; for example,
            // maxPlaces 4 gives 2, 3 or 4.
            var places = maxPlaces < 2 ? 1 : Random.Range(2, maxPlaces + 1);
            Debug.Log("create drop containers, amount=" + places);
            var counter = 0;
            for (int i = 0; i < places; i++)
            {
                var index = Random.Range(0, availableDropContainers.Count);
                // Counts StorageClose picks; from the third one on, the index is drawn once more,
                // and that draw may still land on a StorageClose container.
                if (availableDropContainers[index].Type ==
                    DropContainerManager.Container.ContainerType.StorageClose)
                {
                    counter++;
                }

                if (counter > 2)
                {
                    index = Random.Range(0, availableDropContainers.Count);
                }
                var container = new DropContainersForIsland();
                container.Container = availableDropContainers[index];
                containers.Add(container);
            }

            return containers;
        }

        private IslandTypes GetRandomType()
        {
            // Integer Range excludes the max, so only the enum values 0 and 1 are produced.
            return (IslandTypes) Random.Range(0, 2);
        }

        private float GetRandomDistance(IslandTypes type)
        {
            switch (type)
            {
                case IslandTypes.Sandbank:
                {
                    // Integer ranges exclude the max: Sandbank gets 1200 to 1349, and Container
                    // and every other type get 1000 to 1699.
                    return Random.Range(1200, 1350);
                }

                case IslandTypes.Container:
                {
                    return Random.Range(1000, 1700);
                }
            }

            return Random.Range(1000, 1700);
        }

        private Vector3 GetRandomPosition(IslandTypes type)
        {
            // Kept when no case matches the type: angle 0, which is (400, 0, 0).
            var position = new Vector3(RADIUS_EARTH * Mathf.Cos(0),
                0,
                RADIUS_EARTH * Mathf.Sin(0));
            // Up to ten attempts, each advancing the angle by 0.4 to 1.2 radians; the height
            // depends on the type (0, 2 or -1).
            for (int i = 0; i < 10; i++)
            {
                _lastAngle += Random.Range(0.4f, 1.2f);
                switch (type)
                {
                    case IslandTypes.Sandbank:
                    {
                        position = new Vector3(RADIUS_EARTH * Mathf.Cos(_lastAngle),
                            0,
                            RADIUS_EARTH * Mathf.Sin(_lastAngle));
                        break;
                    }

                    case IslandTypes.Container:
                    {
                        position = new Vector3(RADIUS_EARTH * Mathf.Cos(_lastAngle),
                            2,
                            RADIUS_EARTH * Mathf.Sin(_lastAngle));
                        break;
                    }

                    case IslandTypes.FloodedCity:
                    {
                        position = new Vector3(RADIUS_EARTH * Mathf.Cos(_lastAngle),
                            -1,
                            RADIUS_EARTH * Mathf.Sin(_lastAngle));
                        break;
                    }
                }
                // A spot is accepted when a 20-unit sphere touches at most two colliders; if all
                // ten tries are crowded, the last one is used anyway.
                var hits = Physics.OverlapSphere(position, 20);
                UnityEngine.Debug.Log("len = " + hits.Length);
                if (hits.Length <= 2)
                {
                    return position;
                }
            }
            return position;
        }

        /// <summary>
        /// Keeps the saved values without randomizing, except the id, which CreateIsland rebuilds.
        /// </summary>
        public IslandManager CreateFromModel(IslandModel model)
        {
            var islandManager = new IslandManager();
            _di.Inject(islandManager);
            islandManager.CreateIsland(model);
            return islandManager;
        }

        public IslandManager CreateTutorialIsland()
        {
            var islandManager = new IslandManager();
            _di.Inject(islandManager);
            var type = IslandTypes.Sandbank;
            // The tutorial island is always an available Sandbank at distance 900, with fixed
            // containers and one fixed enemy.
            var model = new IslandModel(type, 900, GetRandomPosition(type));

            model.Containers =
                CreateTutorialContainers(_environmentObjects.GetAvailableDropContainers(type));
            model.Enemies =
                CreateTutorialEnemyForIsland(_environmentObjects.GetAvailableEnemies());
            model.Available = true;
            islandManager.CreateIsland(model);

            return islandManager;
        }

        private List<DropContainersForIsland> CreateTutorialContainers(List<DropContainerComponent> availableDropContainers)
        {
            var containers = new List<DropContainersForIsland>();
            var places = 3;
            // Fixed picks at indices 0, 3 and 4, so the available list must hold at least five
            // containers.
            var containersplace = new int[] {0, 3, 4};
            for (int i = 0; i < places; i++)
            {
                var container = new DropContainersForIsland();
                container.Container = availableDropContainers[containersplace[i]];
                containers.Add(container);
            }

            return containers;
        }
        
        private List<Enemy> CreateTutorialEnemyForIsland(List<Enemy> availableEnemies)
        {
            var enemies = new List<Enemy>();
            var enemy = new Enemy();
            // Always the second available enemy, so that list needs at least two entries.
            enemy = availableEnemies[1];
            enemies.Add(enemy);
            return enemies;
        }
    }
}
