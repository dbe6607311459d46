/*
 * Asset that holds enemy descriptions, looked up by uid and emptied through the Clear override.
 */
using System.Collections.Generic;
using System.Linq;
using Survival.Models;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy
{
    [CreateAssetMenu(menuName = "Enemy/EnemyDescriptions", fileName = "EnemyDescriptions")]
    public partial class EnemyModels : DownloadableScriptableObject
    {
        [SerializeField] private List<EnemyModel> _enemies;

        public EnemyModel Get(string uid)
        {
            // Returns null when no enemy has the uid; SingleOrDefault throws if two enemies share
            // it.
            return _enemies.SingleOrDefault(f => f.Uid == uid);
        }

        public override void Clear()
        {
            _enemies.Clear();
        }
    }
}
