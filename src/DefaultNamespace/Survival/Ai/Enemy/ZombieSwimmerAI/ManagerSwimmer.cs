/*
 * Drives a swimming zombie through numbered actions. Each ActionStart call runs the behaviour for
 * the current _markerForSequence. The end of an animation reports the action as Done through
 * _actionDone, and death reports it as Fail. The _sequence table of marker transitions is built on
 * the first call. Markers 0 and 1 swim via MoveToNearObject(4f), marker 3 attacks, marker 4 plays
 * the death animation, and marker 5 leaves the body floating as a pickable drop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSwimmerAI
{
    public class ManagerSwimmer : BaseEnemyManager
    {
        public override void ActionStart()
        {
            // The transition table is built lazily, so it exists before the first marker is
            // handled.
            if(_sequence == null)
                GenerateLogic();
            switch (_markerForSequence)
            {
                case 0:
                    // Spawing enemy
                    _damageable.CreateEnemyMarker(false);
                    _move.StartAnimation(2, OnEndAnimation);
                    _move.MoveToNearObject(4f);
                    break;
                case 1:
                    // Move to near point
                    _move.StartAnimation(6, OnEndAnimation);
                    _move.MoveToNearObject(4f);
                    break;
                case 3:
                    Debug.Log("Attack is beginning");
                    _attack.StartTimerForNextAttack();
                    _move.StartAnimation("Attack", OnEndAnimation);
                    // Attack parameters are passed as strings in the order range, damage, speed,
                    // icon, with ScoreDamage supplying the damage.
                    _attack.MeleeAttack(new[]{_model.AttackRange.ToString(), ScoreDamage().ToString(),_model.AttackSpeed.ToString(), _model.Icon});
                    break;
                case 4:
                    // Die
                    _damageable.DestroyEnemyMarker();
                    _attack.Stop();
                    _move.StartAnimation("Die", OnEndAnimation);
                    break;
                case 5:
                    // Float
                    MakePickable();
                    _damageable.CreateMarkerForPickUp();
                    _move.Stop();
                    break;
            }
        }
        /// <summary>
        /// Drop is available to pick from water
        /// </summary>
        private void MakePickable()
        {
            _dropContainer.enabled = true;
            // Moving the object to the DropContainer layer and disabling its capsule collider turn
            // the body into a drop. An object without a capsule collider only skips the collider
            // step.
            _enemyObject.layer = LayerMask.NameToLayer("DropContainer");
            CapsuleCollider collider = _enemyObject.GetComponent<CapsuleCollider>();
            if(collider != null)
                collider.enabled = false;
            _enemyDestroy.Fire(this);
        }

        protected override void OnDie()
        {
            _barPanel.Show(false);
            _barPanel.AvailableToShow = false;
            _damageable.OnDie();
            _attack.Unlisten();
            // Death ends the running action as Fail, while OnEndAnimation ends it as Done.
            _actionDone.Fire(GetUid, TypeEndAction.Fail);
        }
        
        /// <summary>
        /// When end current animation then fire signal
        /// </summary>
        private void OnEndAnimation()
        {
            _actionDone.Fire(GetUid, TypeEndAction.Done);
        }

        /// <summary>
        /// Create string logic 
        /// </summary>
        private void GenerateLogic()
        {
            _sequence = new List<Step>();
            
            // MoveByWay -> MoveToNear
            _sequence.Add(new Step(0, 3, 0, 4));
            
            // MoveToNear -> Attack
            _sequence.Add(new Step(1, 3, 0));
            
            // Attack -> MoveToNear
            _sequence.Add(new Step(3, 3, 4, 1));
            // After death (4), the table leads to 5, the floating pickable state.
            _sequence.Add(new Step(4, 5, 0));
        }
    }
}
