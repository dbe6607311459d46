/*
 * Drives a shark enemy in three modes chosen by flags: patrolling waypoints with DOTween, swimming
 * at the nearest attackable object, or chasing the player. Idle starts the patrol chain, in which
 * each finished leg tween schedules the next one. MoveToNearObject and MoveToPlayer switch Update
 * into per-frame MoveTowards steering instead. Results leave through the EnemyActionDone signal as
 * Done, Fail or AddAction, tagged with the uid from SetUid, so SetUid should come before any move.
 * The move entry points kill running tweens and reset the flags that conflict with the new mode.
 */
using System;
using System.Linq;
using DefaultNamespace.Survival.Ai.Enemy;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DG.Tweening;
using ModestTree;
using Other;
using UnityEngine;
using Object = UnityEngine.Object;
using Survival.Ai.Shark;
using TMPro;
using Construct.Model;
using Survival.Signals;
using Survival.Views;
using Zenject;

namespace DefaultNamespace.Survival.Ai.EnemyShark
{
    public partial class SharkMove : MonoBehaviour, IEnemyMove, IEnemyAct
    {
        [Inject] private Movement _player;
        [Inject] private Builder _builder;
        [Inject] private EnemyActionDone _enemyActionDone;
        [Inject] private TutorialDone _tutorialDone;

        [SerializeField] private LayerMask _layerForAttack;
        /// <summary>
        /// Patrol depth: the shark swims this far below each waypoint, and dives deeper than this
        /// when something blocks the way.
        /// </summary>
        [SerializeField] private float _normalDeep;

        private string _uid;
        private float _speed;
        private float _acceleration;
        /// <summary>
        /// Current depth below waypoints; equals _normalDeep except during an avoidance dive, when
        /// it is 1.4 times that.
        /// </summary>
        private float _deep;
        private Vector3 _target;
        private Vector3 _nextPoint;
        private Waypoints _patrolWayPoints;
        private Animator _animator;
        private bool _patrol;
        private bool _moveToAttack;
        private bool _moveToPlayer;
        /// <summary>
        /// Set when a raft approach ends and cleared when a patrol look-at tween finishes; while it
        /// is true, obstacle checks are skipped.
        /// </summary>
        private bool _actRotation;
        /// <summary>
        /// True while the avoidance dive tween runs, so a new dive cannot start before the previous
        /// one completes.
        /// </summary>
        private bool _needDeep;
        /// <summary>
        /// Set from the Idle parameters and cleared by the tutorial-done signal; while true, Update
        /// does not raise AddAction when the player is in the water.
        /// </summary>
        private bool _newPlayer;
        private bool _isPause;

        public void Idle(params string[] parameters)
        {
            // Parameters are read first so that _speed is known when NextPoint computes leg
            // durations below.
            CheckParameters(parameters);
            gameObject.transform.DOKill();
            _moveToAttack = false;
            _moveToPlayer = false;
            _deep = _normalDeep;

            // First call only: fetches the components, places the shark at an offset from waypoint
            // 0 facing waypoint 1, and subscribes to the tutorial signal once.
            if (_patrolWayPoints == null)
            {
                _patrolWayPoints = GetComponent<Waypoints>();
                _animator = GetComponent<Animator>();
                transform.position = _patrolWayPoints.GetPoint(0) + new Vector3(-16f,-3f,-16f);
                transform.LookAt(_patrolWayPoints.GetPoint(1));
                Listen();
            }
            _animator.SetBool("Attack", false);
            _patrol = true;
            NextPoint();
        }

        /// <summary>
        /// Expects at least two entries: an integer speed, then a mode word. For example ["3",
        /// "newplayer"] gives _speed 3 and marks a new player, and any other second word clears the
        /// flag. A non-integer first entry makes int.Parse throw, and fewer than two entries throws
        /// on indexing.
        /// </summary>
        private void CheckParameters(string[] parameters)
        {
            _speed = int.Parse(parameters[0]);
            switch (parameters[1])
            {
                case "newplayer":
                    _newPlayer = true;
                    break;
                default:
                    _newPlayer = false;
                    break;
            }
        }
        public void StartAnimation(string trigger, Action endAnimation = null)
        {
            
        }

        /// <summary>
        /// If no target is found, the method returns before killing tweens, so the shark keeps its
        /// current mode.
        /// </summary>
        public void MoveToNearObject(float acceleration)
        {
            if (gameObject == null || transform == null)
            {
                return;
            }
            _target = GetNearObject();
            if (_target.Equals(Vector3.negativeInfinity))
            {
                return;
            }
            _patrol = false;
            transform.DOKill();
            _acceleration = acceleration;
            _moveToPlayer = false;
            _moveToAttack = true;
        }

        /// <summary>
        /// Switches to a per-frame chase; PlayerAttack refreshes _target every frame, so the value
        /// set here is only the first aim. Clearing _actRotation re-enables obstacle checks during
        /// the chase. startAttack is not invoked here.
        /// </summary>
        public void MoveToPlayer(float acceleration, Action startAttack = null)
        {
            _patrol = false;
            _moveToAttack = false;
            _actRotation = false;
            _target = _player.transform.position;
            transform.DOKill();
            _acceleration = acceleration;
            _moveToPlayer = true;
        }

        public void SetUid(string uid)
        {
            _uid = uid;
        }

        // Update is called once per frame
        void Update()
        {
            if (_isPause)
            {
                return;
            }

            // Obstacle avoidance runs only for patrol and chase, not for the raft approach.
            if (_patrol || _moveToPlayer)
            {
                CheckObjectsBeforeUs();
            }

            // The chase returns early, so the AddAction check below is skipped while chasing.
            if (_moveToPlayer)
            {
                PlayerAttack(); 
                return;
            }
            
            if (_moveToAttack)
            {
                RaftAttack();
            }

            // While the player is at or below y = 0 and is not flagged as new, AddAction fires on
            // every frame this holds, not just once.
            if (_patrol || _moveToAttack)
            {
                if (_player.transform.position.y <= 0f && !_newPlayer)
                {
                    _enemyActionDone.Fire(_uid, TypeEndAction.AddAction);
                }
            }
        }

        private void ChangeAngleForLimit()
        {
            var rot = transform.eulerAngles;
            if (rot.x < -45)
            {
                transform.eulerAngles = new Vector3(-45,transform.eulerAngles.y, transform.eulerAngles.z);
            }

            rot = transform.eulerAngles;
            if (rot.x < 315)
            {
                transform.eulerAngles = new Vector3(315, transform.eulerAngles.y,transform.eulerAngles.z);
            }
        }

        /// <summary>
        /// Probes a 1.4-unit sphere against the Foundation and Item layers. On a hit at normal
        /// depth it dives once. For example, with _normalDeep 2, _deep becomes 2.8 and the shark
        /// tweens to y = -2.8 over 0.8 s while turning toward the current waypoint at that depth.
        /// Further hits while already deep do nothing. A clear probe restores _deep to normal, and
        /// the next patrol leg picks that up.
        /// </summary>
        private void CheckObjectsBeforeUs()
        {
            if (_needDeep || _actRotation)
            {
                return;
            }
            
            int layerMask = LayerMask.GetMask("Foundation", "Item");
            var cols = Physics.OverlapSphere(transform.position, 1.4f , layerMask);
            if (cols.Length > 0)
            {
                if (_deep == _normalDeep)
                {
                    _deep *= 1.4f;
                    transform.DOLookAt(_patrolWayPoints.GetCurrentPoint() + Vector3.down * _deep,0.8f);
                    _needDeep = true;
                    transform.DOMoveY(-_deep,0.8f).OnComplete(() =>
                    {
                        _needDeep = false;
                    });
                }
            }
            else
            {
                _deep = _normalDeep;
            }
        }
        /// <summary>
        /// Aborts with Fail as soon as the player rises above y = 0. Otherwise it steps toward the
        /// player's live position; with _speed 3, _acceleration 2 and a 0.02 s frame, the step is
        /// 0.12 units. Coming within 1.6 units ends the chase with Done, after a short look
        /// slightly above the target.
        /// </summary>
        private void PlayerAttack()
        {
            if (_player.transform.position.y > 0)
            {
                _moveToPlayer = false;
                _enemyActionDone.Fire(_uid, TypeEndAction.Fail);
                return;
            }
            _target = _player.transform.position;
            float step = _speed  * Time.deltaTime * _acceleration;
            transform.position = Vector3.MoveTowards(transform.position, _target, step);
            transform.LookAt(_target);
            float dis = (transform.position - _target).magnitude;
            if (dis <= 1.6f)
            {
                _moveToPlayer = false;
                transform.DOLookAt(_target + (Vector3.up * 0.7f),0.5f);
                _enemyActionDone.Fire(_uid, TypeEndAction.Done);
            }
        }
        
        /// <summary>
        /// Ends the approach on whichever comes first: any attack-layer collider within 1.1 units,
        /// or arriving exactly at the target, which MoveTowards lands on once the step covers the
        /// remaining distance.
        /// </summary>
        private void RaftAttack()
        {
            if (_target.Equals(Vector3.negativeInfinity))
            {
                return;
            }

            float step = _speed  * Time.deltaTime * _acceleration;
            transform.position = Vector3.MoveTowards(transform.position, _target, step);
            transform.LookAt(_target);
            var cols = Physics.OverlapSphere(transform.position, 1.1f ,_layerForAttack);
            if (cols.Length > 0)
            {
                OnEndMove();
                return;
            }
            
            if (transform.position == _target)
            {
                OnEndMove();
            }
        }

        /// <summary>
        /// Shared finish for the raft approach, reached from RaftAttack or a trigger hit. It stops
        /// the approach, blocks obstacle checks through _actRotation, tilts to look just above the
        /// target and reports Done.
        /// </summary>
        private void OnEndMove()
        {
            _moveToAttack = false;
            _actRotation = true;
            transform.DOLookAt(_target + Vector3.up * 0.3f,0.5f);
            _enemyActionDone.Fire(_uid, TypeEndAction.Done);
        }
        /// <summary>
        /// Searches 200 units around the shark for attack-layer colliders sitting exactly at y = 0.
        /// It drops the first one whose name contains Boat and returns the position of the nearest
        /// remaining one. Every failure path returns Vector3.negativeInfinity, which callers treat
        /// as no target; a NullReferenceException inside is logged and yields the same value.
        /// </summary>
        private Vector3 GetNearObject()
        {
            Vector3 result = Vector3.negativeInfinity;
            try
            {
                if (gameObject == null || transform == null)
                {
                    return Vector3.negativeInfinity;
                }
                var cols = Physics.OverlapSphere(transform.position, 200f , _layerForAttack);

                if (cols == null)
                {
                    return Vector3.negativeInfinity;
                }
                if (cols.Length > 0)
                {
                    var objs = cols.ToList().FindAll(e => e != null && e.transform.position.y == 0f);
                    
                    if (objs == null || objs.Count == 0)
                    {
                        Debug.Log("[SharkMove] Error find object for attack");
                        return Vector3.negativeInfinity;
                    }

                    if (objs.Count > 0)
                    {
                        // Only the first matching collider is removed; the break also ends
                        // enumeration right after the list is modified.
                        foreach (var obj in objs)
                        {
                            if (obj.gameObject != null && obj.gameObject.name.Contains("Boat"))
                            {
                                objs.Remove(obj);
                                break;
                            }
                        }
                    }

                    var sorted = objs.OrderBy((f) => Vector3.Distance(f.transform.position, transform.position));
                    
                    if (sorted.IsEmpty())
                    {
                        return Vector3.negativeInfinity;
                    }
                    Collider col = sorted.FirstOrDefault();
                    if (col == null)
                    {
                        Debug.Log("[SharkMove] Error find object for attack");
                        return Vector3.negativeInfinity;
                    }
                    return col.transform.position;
                }
                Debug.Log("[SharkMove] Error find object for attack");
                return Vector3.negativeInfinity;
            }
            catch (NullReferenceException e)
            {
                Debug.LogError("Null in [SharkMove].GetNearObject!!! " + e.Message);
                result = Vector3.negativeInfinity;
            }

            return result;
        }


        /// <summary>
        /// Each leg's duration is distance over speed, and the move tween's completion calls
        /// NextPoint again. Patrol therefore continues until _patrol is cleared or the tweens are
        /// killed. The look-at completion clears _actRotation, and the waypoint area is resized
        /// from the builder on every leg.
        /// </summary>
        private void NextPoint()
        {
            if (!_patrol)
            {
                return;
            }
            _nextPoint = _patrolWayPoints.GetNextPoint() + Vector3.down * _deep;
            float time = GetTime(_nextPoint);
            transform.DOLookAt(_nextPoint, time).OnComplete(OnEndRotation);
            transform.DOMove(_nextPoint, time).SetEase(Ease.Linear).OnComplete(NextPoint);
            _patrolWayPoints.SetSizeArea(_builder.GetRecommenedDistance());
        }
        private void OnEndRotation()
        {
            _actRotation = false;
        }

        /// <summary>
        /// Duration in seconds for a constant-speed leg: 12 units at _speed 3 takes 4 s. With
        /// _speed 0 the float division gives infinity, or NaN when the distance is also zero.
        /// </summary>
        private float GetTime(Vector3 endPoint)
        {
            float dis = (endPoint - transform.position).magnitude;
            return dis / _speed;
        }

        #region IEnemyMove
        
        /// <summary>
        /// Clears every mode flag, kills tweens and disables the animator.
        /// </summary>
        public void Stop()
        {
            _moveToAttack = false;
            _moveToPlayer = false;
            _actRotation = false;
            _patrol = false;
            transform.DOKill();
            _animator.enabled = false;
        }

        /// <summary>
        /// Only Update reads this flag; tweens already running, such as a patrol leg, are not
        /// paused here.
        /// </summary>
        public void Pause()
        {
            if (_isPause)
            {
                return;
            }
            _isPause = true;
        }

        public void Resume()
        {
            if (!_isPause)
            {
                return;
            }
            _isPause = false;
        }

        public void Move(Vector3 point, float time)
        {
            
        }
        #endregion
        #region IEnemyAct
        
        /// <summary>
        /// Index 1 sinks the shark to y = -0.5 and rolls it 180 degrees on z over 0.75 s, then
        /// reports Done when the rotation finishes. Other indices do nothing, and endAnimation is
        /// not invoked.
        /// </summary>
        public void StartAnimation(int index, Action endAnimation)
        {
            if (index == 1)
            {
                transform.DOMoveY(-0.5f, 0.75f);
                transform.DORotate(new Vector3(0,0,180f),0.75f).OnComplete(OnEndAnimation);
            }
        }
        #endregion

        private void OnEndAnimation()
        {
            _enemyActionDone.Fire(_uid, TypeEndAction.Done);
        }

        #region OnTutorial
        
        public void Listen()
        {
            _tutorialDone.Listen(OnDoneTutorial);
        }

        private void OnDoneTutorial()
        {
            _newPlayer = false;
        }

        public void Unlisten()
        {
            _tutorialDone.Unlisten(OnDoneTutorial);
        }

        #endregion

        /// <summary>
        /// Only during a raft approach: a trigger on layer 0 or 19 ends the approach just as
        /// reaching the target does.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (!_moveToAttack)
            {
                return;
            }
            Debug.Log(other.gameObject.layer);
            if (other.gameObject.layer == 0 || other.gameObject.layer == 19)
            {
                Debug.Log("WALL");
                OnEndMove();
            }
        }
    }
}
