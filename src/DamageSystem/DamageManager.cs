/*
 * Applies damage to a GameObject according to its tag. An enemy is found through EnemyFabric by
 * instance id, takes the damage, and a statistics signal is fired with a key built from its uid.
 * The "Build" tag throws, and any other tag is ignored.
 */
using System;
using Acme.Cloud.DataService.Interfaces;
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy;
using DamageSystem.HelthBar;
using Statistics.Signals;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace DamageSystem {
    public partial class DamageManager  {
        private readonly EnemyFabric _enemyFabric;
        private readonly Builder _builder;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly HealthBarManager _barManager;

        public DamageManager(EnemyFabric enemyFabric, HealthBarManager barManager, Builder builder, StatisticsAdd statisticsAdd) {
            _enemyFabric = enemyFabric;
            _builder = builder;
            _statisticsAdd = statisticsAdd;
            _barManager = barManager;
        }

        public void DoDamage(GameObject gameObject, float value){
            var id = gameObject.GetInstanceID();
            switch (gameObject.tag){
                case "Build":
                    throw new Exception("Повреждение зданий еще не описано!");
                case "Enemy":
                    // An unknown enemy id, or a damage of exactly zero, returns without damage and
                    // without a statistics signal.
                    var enemy = _enemyFabric.GetManager(id);
                    if (enemy == null) {
                        return;
                    }
                    if (value == 0) {
                        return;
                    }
                    enemy.DoDamage(value);
                    // The statistics key is "player.damage." followed by the enemy uid, so uid
                    // "wolf" gives "player.damage.wolf".
                    _statisticsAdd.Fire("player.damage." + enemy.GetUid , value);
                    break;
                default:
                    return;
            }
        }
    }
}
