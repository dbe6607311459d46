/*
 * Asset that maps enemy uids to the prefabs used to show those enemies.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy
{
    [CreateAssetMenu(menuName = "Enemy/UI", fileName = "UI")]
    public partial class UIModelEnemy : ScriptableObject
    {
        [SerializeField] private UIModelsPrefab[] EnemyPrefabs;

        public GameObject Get(string uid)
        {
            try
            {
                // Single throws when no entry, or more than one, has the uid; the catch then logs
                // the uid and falls back to the first prefab, which itself throws if the array is
                // empty.
                return EnemyPrefabs.Single(x => x.Uid.Equals(uid)).Prefab;
            }
            catch (Exception)
            {
                D.Plain("Добавьте префаб врага " + uid + " в файл Settings/AI/UI");
                return EnemyPrefabs[0].Prefab;
            }
        }

        [Serializable]
        private partial class UIModelsPrefab
        {
            public string Uid;
            public GameObject Prefab;
        }
    }
}
