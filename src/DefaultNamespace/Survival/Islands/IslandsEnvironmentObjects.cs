/*
 * Asset holding per-island spawn settings: which drop containers may appear on which island type,
 * how many drop and enemy places an island gets, and the enemy list. Lookups are by island type,
 * and an island without a matching entry gets one place by default.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Survival.Components;

namespace DefaultNamespace.Survival.Islands
{
    [CreateAssetMenu(menuName = "Settings/Islands objects settings", fileName = "IslandsObjectSettings")]
    public partial class IslandsEnvironmentObjects : ScriptableObject
    {
        [SerializeField] private List<DropContainersObject> _dropContainers = new List<DropContainersObject>();
        [SerializeField] private List<MaxPlaces> _maxDropPlaces = new List<MaxPlaces>();
        [SerializeField] private List<MaxPlaces> _maxEnemiesPlaces = new List<MaxPlaces>();
        [SerializeField] private List<Enemy> _enemy = new List<Enemy>();

        /// <summary>
        /// Returns a new list on each call; a container appears once at most, in asset order, when
        /// its island list contains the requested type.
        /// </summary>
        public List<DropContainerComponent> GetAvailableDropContainers(IslandTypes island)
        {
            var containers = new List<DropContainerComponent>();
            foreach (var container in _dropContainers)
            {
                // Entries with no island list are skipped rather than treated as allowed
                // everywhere.
                if (container.AvailableForIslands == null)
                {
                    continue;
                }

                foreach (var availableIsland in container.AvailableForIslands)
                {
                    if (availableIsland == island)
                    {
                        containers.Add(container.Container);
                        // Stops at the first match, so an island listed twice for one container
                        // still adds that container only once.
                        break;
                    }
                }
            }

            return containers;
        }

        public int GetMaxDropPlacesForIsland(IslandTypes type)
        {
            // The first entry for the type wins if several exist; no entry gives the default of 1.
            var maxDropPlaces =  _maxDropPlaces.FirstOrDefault(x => x.ForIsland == type);
            return maxDropPlaces != null ? maxDropPlaces.MaxPlace : 1;
        }

        public int GetMaxEnemiesPlacesForIsland(IslandTypes type)
        {
            var maxEnemiesPlaces =  _maxEnemiesPlaces.FirstOrDefault(x => x.ForIsland == type);
            return maxEnemiesPlaces != null ? maxEnemiesPlaces.MaxPlace : 1;
        }

        /// <summary>
        /// ToList hands back a new list, so callers can change it without touching the asset's own
        /// list.
        /// </summary>
        public List<Enemy> GetAvailableEnemies() =>
            _enemy.ToList();


        [System.Serializable]
        private partial class DropContainersObject
        {
            public DropContainerComponent Container;
            public IslandTypes[] AvailableForIslands;
        }

        [System.Serializable]
        private partial class MaxPlaces
        {
            public IslandTypes ForIsland;
            public int MaxPlace;
        }
    }
}
