/*
 * Asset that maps each island type to the prefab used to build it, with lookup by type.
 */
using System.Linq;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands
{
    [CreateAssetMenu(menuName = "Enemy/Islands", fileName = "Islands")]
    public partial class IslandPrefabs : ScriptableObject
    {
        [SerializeField] private System.Collections.Generic.List<IslandPrefab> _prefabs = new System.Collections.Generic.List<IslandPrefab>();

        public GameObject GetPrefab(IslandTypes type)
        {
            // SingleOrDefault returns null when no entry has the type and throws if two or more
            // entries share it, so each type must be listed at most once.
            var prefab = _prefabs.SingleOrDefault(x => x.Type == type);
            return prefab == null ? null : prefab.Prefab;
        }

        [System.Serializable]
        public partial class IslandPrefab
        {
            public IslandTypes Type;
            public GameObject Prefab;
        }
    }
}
