/*
 * Runs the tutorial zombie through five steps: idle on the raft, two scripted animations, a melee
 * attack loop, and a death animation that ends in a pickable body. OnVehicleMoved records arrival
 * when the "Raft" reaches point 1. OnLookAt, subscribed in StartEnemy, completes step 0 three
 * seconds after the player looks at the enemy once it has arrived. Animation callbacks fire Done
 * to advance, and tutorial messages go out at steps 0, 3 and 5. OnDie forces the death steps
 * instead of the base removal.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DG.Tweening;
using Survival.Ai.Enemy;
using Survival.Ai.Vehicles;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieAI
{
    public class ManagerZombie : BaseEnemyManager
    {
        [Zenject.Inject] private VehicleDestroy _vehicleDestroy;
        [Zenject.Inject] private VehiclePause _vehiclePause;
        [Zenject.Inject] private VehicleManagement _vehicleManagement;
        [Zenject.Inject] private EventMessage _eventMessage;
        [Zenject.Inject] private PlayerLookAt _lookAt;

        private bool _isArrived = false;


        /// <summary>
        /// The sequence is built on the first call. Marker 5 has no Step, so a Done signal there is
        /// ignored and the enemy stays a pickable body.
        /// </summary>
        public override void ActionStart()
        {
            if (_sequence == null) GenerateLogic();

            switch (_markerForSequence)
            {
                case 0:
                    _eventMessage.Fire("Tutorial06.02", EventMessageType.Start);
                    _move.Idle();
                    break;
                case 1:
                    _move.StartAnimation(1, OnEndAnimation);
                    break;
                case 2:
                    _move.StartAnimation(2, OnEndAnimation);
                    // Per Step(2, 3, 0, 4): Done goes to attack at step 3, and AddAction goes to
                    // death at step 4.
                    _move.MoveToPlayer(4f);
                    break;
                case 3:
                    _eventMessage.Fire("Tutorial06.03", EventMessageType.Start);
                    Debug.Log("Attack is beginning");
                    _damageable.DestroyEnemyMarker();
                    _damageable.CreateEnemyMarker(true);
                    // Step 3 loops on Done and moves to 4 on Fail.
                    _move.StartAnimation(3, OnEndAnimation);
                    _attack.MeleeAttack(_model.AttackRange.ToString(), ScoreDamage().ToString(),
                        _model.AttackSpeed.ToString(), _model.Icon);
                    break;
                case 4:
                    _damageable.DestroyEnemyMarker();
                    _attack.Stop();
                    _move.StartAnimation(4, OnEndAnimation);
                    break;
                case 5:
                    _eventMessage.Fire("Tutorial06.04", EventMessageType.Start);
                    MakePickable();
                    _damageable.CreateMarkerForPickUp();
                    _move.Stop();
                    break;
            }
        }

        /// <summary>
        /// Returns without unsubscribing until the raft has arrived and the marker is 0, so an
        /// earlier look does not block later ones. Once it acts, it pauses the raft for 6 seconds,
        /// completes step 0 after 3 seconds and unsubscribes.
        /// </summary>
        private void OnLookAt(Vector3 position, float time)
        {
            Debug.Log("marker=" + _markerForSequence);
            if (_markerForSequence != 0 || !_isArrived)
                return;
            DOVirtual.DelayedCall(3, () => { _actionDone.Fire(GetUid, TypeEndAction.Done); });
            _vehiclePause.Fire("Raft", 6f);
            _lookAt.Unlisten(OnLookAt);
        }

        public override void StartEnemy()
        {
            base.StartEnemy();
            _lookAt.Listen(OnLookAt);
        }

        private void MakePickable()
        {
            _dropContainer.enabled = true;
            _enemyObject.layer = LayerMask.NameToLayer("DropContainer");
            var collider = _enemyObject.GetComponent<CapsuleCollider>();
            if (collider != null)
                collider.enabled = false;
            _enemyDestroy.Fire(this);
        }

        /// <summary>
        /// Fires Done for the current step first, then forces marker 4 and runs it. There is no Exp
        /// award or factory removal here; EnemyDestroy fires later from MakePickable at step 5.
        /// </summary>
        protected override void OnDie()
        {
            _barPanel.Show(false);
            _barPanel.AvailableToShow = false;
            _damageable.OnDie();
            _attack.Unlisten();
            _actionDone.Fire(GetUid, TypeEndAction.Done);
            _markerForSequence = 4;
            ActionStart();
        }

        private void OnEndAnimation()
        {
            _actionDone.Fire(GetUid, TypeEndAction.Done);
        }

        protected override void OnVehicleMoved(string name, int point)
        {
            if(name.Equals("Raft")==false)
                return;
            // Point 1 pauses the raft with no time limit and sets _isArrived, which OnLookAt
            // needs; point 2 destroys the raft.
            if (point == 1)
            {
                _vehiclePause.Fire("Raft", float.PositiveInfinity);
                _vehicleManagement.Fire("Raft", new VehiclesSpawingManager.VehicleChanges(0.4f, true));
                _isArrived = true;
                _damageable.CreateEnemyMarker(false);
            }

            if (point == 2)
            {
                _vehicleDestroy.Fire("Raft");
            }
        }

        private void GenerateLogic()
        {
            // Normal path: 0 → 1 → 2 → 3 (repeated) → 4 → 5. Fail on steps 0, 1, 2 and 4 returns
            // to step 0.
            _sequence = new List<Step>
            {
                new Step(0, 1, 0),
                new Step(1, 2, 0),
                new Step(2, 3, 0, 4),
                new Step(3, 3, 4),
                new Step(4, 5, 0),
            };
        }
    }
}
