/*
 * Runs a soldier zombie that idles, walks to the player, attacks, and on death plays a timed die
 * animation before becoming a drop container. Animation ends fire Done and reaching the player
 * fires Fail, so the Step table routes movement into the attack and back out of it. A hit while
 * the enemy is idle jumps straight to the attack step.
 */
using System.Collections.Generic;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DG.Tweening;
using Survival.Ai.Vehicles;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSoldier
{
    public class ManagerZombieSoldier : BaseEnemyManager
    {
        public override void ActionStart()
        {
            if (_sequence == null) GenerateLogic();
            Debug.Log("marker=" + _markerForSequence);

            switch (_markerForSequence)
            {
                case 0:
                    // The end of the idle animation fires Done, which moves to step 1.
                    _move.StartAnimation("Idle", EndAnimation);
                    _move.Idle(_model.MovementSpeed.ToString(), _model.AttackRange.ToString());
                    break;
                case 1:
                    _move.StartAnimation("Move", EndAnimation);
                    // Per Step(1, 0, 2): the end of the move animation fires Done and goes back to
                    // idle at 0, while the arrival callback fires Fail and goes to attack at 2.
                    _move.MoveToPlayer(1f, EndMoveStartAttack);
                    break;
                case 2:
                    _attack.StartAnimation("Attack", EndAnimation);
                    _attack.MeleeAttack(_model.AttackRange.ToString(), _model.AttackSpeed.ToString(),
                        ScoreDamage().ToString());
                    break;
                case 3:
                    _move.Stop();
                    _attack.Stop();
                    _damageable.DestroyEnemyMarker();
                    _damageable.StartDieAnimation("Die", 0.75f, EndAnimation);
                    break;
                case 4:
                    MakeDropContainer();
                    _damageable.CreateMarkerForPickUp();
                    break;
            }
        }


        /// <summary>
        /// The hurt animation runs after base, so it plays on every hit, including one that already
        /// triggered OnDie.
        /// </summary>
        public override void DoDamage(float damage)
        {
            base.DoDamage(damage);
            _move.StartAnimation("GetDamage");
            if (_markerForSequence == 0)
            {
                _markerForSequence = 2;
                ActionStart();
            }
        }

        /// <summary>
        /// Replaces the base removal with step 3; EndAnimation then leads to step 4, where
        /// MakeDropContainer fires EnemyDestroy.
        /// </summary>
        protected override void OnDie()
        {
            _barPanel.Show(false);
            _barPanel.AvailableToShow = false;
            _damageable.OnDie();
            _attack.Unlisten();
            _markerForSequence = 3;
            ActionStart();
        }


        private void EndMoveStartAttack()
        {
            _actionDone.Fire(GetUid, TypeEndAction.Fail);
        }

        private void EndAnimation()
        {
            _actionDone.Fire(GetUid, TypeEndAction.Done);
        }


        private void GenerateLogic()
        {
            // Because the sequence is built only on the first ActionStart, this marker is created
            // once.
            _damageable.CreateEnemyMarker(false);
            // Every transition from step 4 leads to -1, which no case or Step handles, so the
            // machine stops there.
            _sequence = new List<Step>
            {
                new Step(0, 1, 0),
                new Step(1, 0, 2),
                new Step(2, 1, 1),
                new Step(3, 4, 0),
                new Step(4, -1, -1, -1),
            };
        }
    }
}
