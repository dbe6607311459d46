/*
 * Runs a zombie that rides the BigRaft and later jumps off. Its numbered actions mirror the plain
 * swimmer, with an extra Jump marker. Its first action does not end on its own: it ends only when
 * OnVehicleMoved reports the raft reaching this zombie's randomly chosen waypoint. OnVehicleMoved
 * also drives the raft itself by sending vehicle signals: it changes the raft's speed at points 1,
 * 5 and 6, hands over the zombie's object at the jump point, and destroys the raft at point 7. The
 * _sequence table is built on the first ActionStart and leads from riding through jump, sitting
 * and attack to death and the floating drop.
 */
using System.Collections.Generic;
using Survival.Ai.Vehicles;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSwimmerOnRaft
{
    public class ManagerSwimmerOnRaft : BaseEnemyManager
    {
        /// <summary>
        /// These vehicle signals address the raft by name, and this class only uses "BigRaft".
        /// </summary>
        [Inject] private global::Survival.Signals.VehicleDestroy _vehicleDestroy;
        [Inject] private global::Survival.Signals.VehiclePause _vehiclePause;
        [Inject] private global::Survival.Signals.VehicleManagement _vehicleManagement;
        /// <summary>
        /// Raft waypoint at which this zombie jumps.
        /// </summary>
        private int _randomPointToJump;
        public override void ActionStart()
        {
             if(_sequence == null)
                 GenerateLogic();
            switch (_markerForSequence)
            {
                case 0:
                    // Spawing 
                    _randomPointToJump = Random.Range(2, 5);
                    // Marker 0 starts no animation and fires no _actionDone; it waits for
                    // OnVehicleMoved to end it.
                    _damageable.CreateEnemyMarker(false);
                    break;
                case 6:
                    _move.StartAnimation("Jump", OnEndAnimation);
                    break;
                case 2:
                    // Sitting
                    _move.StartAnimation(2, OnEndAnimation);
                    _move.MoveToNearObject(4f);
                    break;
                case 1:
                    // Idle
                    _move.StartAnimation(6, OnEndAnimation);
                    _move.MoveToNearObject(4f);
                    break;
                case 3:
                    Debug.Log("Attack is beginning");
                    _attack.StartTimerForNextAttack();
                    // Unlike the swimmer, this variant selects its attack animation by index 3.
                    _move.StartAnimation(3, OnEndAnimation);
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
            _enemyObject.layer = LayerMask.NameToLayer("DropContainer");
            CapsuleCollider collider = _enemyObject.GetComponent<CapsuleCollider>();
            if(collider != null)
                collider.enabled = false;
            // The drop setup matches the swimmer's: container on, DropContainer layer, capsule
            // collider off when present, then _enemyDestroy.
            _enemyDestroy.Fire(this);
        }

        /// <summary>
        /// Die when zombie was damage
        /// </summary>
        protected override void OnDie()
        {
            _barPanel.Show(false);
            _barPanel.AvailableToShow = false;
            _damageable.OnDie();
            _attack.Unlisten();
            // Death ends the current action as Fail.
            _actionDone.Fire(GetUid, TypeEndAction.Fail);
        }

        protected override void OnVehicleMoved(string name, int point)
        {
            // Progress of any vehicle other than BigRaft is ignored.
            if(!name.Equals("BigRaft")) return;
         
            // Start game
            if(point == 1)
                _vehicleManagement.Fire("BigRaft" ,new VehiclesSpawingManager.VehicleChanges(0.25f));
            
            // Jump in game
            if (point == _randomPointToJump)
            {
                // At this zombie's jump waypoint, the raft receives a VehicleChanges built from
                // the zombie's object and is paused for 6 seconds.
                _vehicleManagement.Fire("BigRaft" ,new VehiclesSpawingManager.VehicleChanges(_enemyObject));
                _vehiclePause.Fire("BigRaft", 6f);
                // Done is fired only while the zombie is still in marker 0, so reaching the
                // waypoint in a later action cannot end that action. Because the waypoint is at
                // most 4, the jump comes before the slow-down at point 5.
                if(_markerForSequence == 0)
                    _actionDone.Fire(GetUid, TypeEndAction.Done);
            }
            
            // Slow down
            if (point == 5)
                _vehicleManagement.Fire("BigRaft" ,new VehiclesSpawingManager.VehicleChanges(6f));
          
            // Full stop
            if (point == 6)
                _vehicleManagement.Fire("BigRaft" ,new VehiclesSpawingManager.VehicleChanges(100f));
            
            // Destroy
            if (point == 7)
                _vehicleDestroy.Fire("BigRaft");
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
            
            // Move by Raft(start game) -> Jump
            _sequence.Add(new Step(0, 6));
            
            // Jump -> Sitting
            _sequence.Add(new Step(6, 2));
            
            // Sitting -> Attack, IF  (attack)
            _sequence.Add(new Step(2, 3, 0, 4));
           
            // Idle -> Attack
            _sequence.Add(new Step(1, 3, 0));
            
            // Attack -> Sitting
            _sequence.Add(new Step(3, 3, 4, 1));
            // After death (4), the table leads to 5, the floating drop.
            _sequence.Add(new Step(4, 5, 0));
        }
    }
}
