/*
 * Runs a swimmer enemy's attack once MeleeAttack starts it. Each unpaused frame it pulses
 * vibration, removes the nearest ground-level construction when the raft timer expires, and hits
 * the player once when the player is in range. After a hit it waits the per-attack interval, then
 * reports Done through EnemyActionDone. A raft removal instead sinks the swimmer with a DOTween
 * move and reports AddAction. Raft removal only happens after StartTimerForNextAttack has set the
 * timer. Stop sends fight analytics, including counts of destroyed buildings per element.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Construct.Model;
using DG.Tweening;
using DefaultNamespace.Survival.Ai.Enemy;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using ModestTree;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSwimmerAI
{
    public partial class SwimmerAttack : MonoBehaviour, IEnemyAttack, IEnemyAct
    {
        [Zenject.Inject] private global::Survival.Signals.EnemyActionDone _enemyActionDone;
        [Zenject.Inject] private global::Survival.Signals.Damage _damage;
        [Zenject.Inject] private global::Survival.Signals.DamageWithPosition _damageWithPosition;
        [Zenject.Inject] private Setting.Models.GameSettings _settings;
        [Zenject.Inject] private Builder _builder;
        [Zenject.Inject] private global::Survival.Views.Movement _player;
        [Zenject.Inject] private AnalyticsManager _analytics;

        [SerializeField] private AudioClip _attackSound;
        [SerializeField] private AudioClip _destroyRaft;
        /// <summary>
        /// Seconds from StartTimerForNextAttack until DestroyRaft runs.
        /// </summary>
        [SerializeField] private float _timeToDestroyRaft;

        private string _uid;
        private Animator _animator;
        private Animator _cameraAnimator;
        private AudioSource _audio;
        private bool _isPause;
        private bool _isAttack;
        private bool _isAlreadyKickPlayer;
        private float _attackDistance;
        private int _damageToPlayer;
        private float _timeToNextPlayerAttack;
        /// <summary>
        /// Absolute time after which a finished hit ends the attack; 0 means no hit has happened
        /// yet.
        /// </summary>
        private float _countTime;
        /// <summary>
        /// Absolute Time.time at which DestroyRaft runs; 0 turns raft destruction off.
        /// </summary>
        private float _timerForNextDestroy;
        /// <summary>
        /// Absolute time of the next vibration pulse; 0 turns pulses off.
        /// </summary>
        private float _vibrateTime;
        /// <summary>
        /// Per-element destroy counts that Stop sends as the fight.damage payload.
        /// </summary>
        private readonly Dictionary<string, int> _destroyedBuildings = new Dictionary<string, int>();

        /// <summary>
        /// Expects the parameters as distance, damage and attacks per second. A null array keeps
        /// the values from the previous call but still restarts the attack.
        /// </summary>
        public void MeleeAttack(params string[] parameters)
        {
            CheckParameters(parameters);
            SetScreenAnim(true);
            _isAttack = true;
        }

        private void CheckParameters(string[] parameters)
        {
            if (parameters == null)
                return;

            // float.Parse and int.Parse read with the current culture. With "1.5", "10", "2" the
            // range is 1.5, the damage 10 and the interval 1/2 = 0.5 s.
            _attackDistance = float.Parse(parameters[0]);
            _damageToPlayer = int.Parse(parameters[1]);
            _timeToNextPlayerAttack = 1 / float.Parse(parameters[2]);
            // Resetting to 0 keeps the finish branch in Update from firing before the new hit
            // lands.
            _countTime = 0;
        }

        private void Update()
        {
            if (_isPause)
                return;

            if (_isAttack)
            {
                Vibration();
                // A value of 0 means the timer was never started or was cleared by Stop.
                if (_timerForNextDestroy != 0 && _timerForNextDestroy < Time.time)
                {
                    DestroyRaft();
                }

                // A nonzero value means the hit is still pending. Until it lands, constructions
                // right at the swimmer are cleared every frame.
                if (_damageToPlayer != 0)
                {
                    KillExtraObjects();

                    if (CheckPlayerNear())
                    {
                        Debug.Log("attack = " + _damageToPlayer);
                        _damage.Fire("Zombie", _damageToPlayer);
                        _damageWithPosition.Fire("Zombie", _damageToPlayer, transform.position);
                        // Zeroing the damage makes the hit fire only once. _countTime then
                        // schedules the finish, e.g. a hit at t=10 with a 0.5 s interval finishes
                        // on the first frame after 10.5.
                        _damageToPlayer = 0;
                        _countTime = _timeToNextPlayerAttack + Time.time;

                        // The flag is never cleared here, so this component sends fight.attack at
                        // most once.
                        if (!_isAlreadyKickPlayer)
                        {
                            _isAlreadyKickPlayer = true;

                            _analytics.Event("fight.attack");
                        }
                    }
                }
                else if (_countTime != 0 && Time.time > _countTime)
                {
                    // Ends the attack and hands control back through the Done signal.
                    _isAttack = false;
                    _countTime = 0;
                    _enemyActionDone.Fire(_uid, TypeEndAction.Done);
                }
            }
        }

        /// <summary>
        /// The timer restarts before the search, so the next attempt is scheduled even when nothing
        /// is found. Hits within 0.8 are filtered to exact y == 0 and sorted nearest-first. Only
        /// the first one with a ConstructionInstance is removed, after which shake stops and the
        /// swimmer sinks 0.33 over 0.2 s before EndDestroyRaft reports AddAction.
        /// </summary>
        private void DestroyRaft()
        {
            Debug.Log("Destroy raft");
            StartTimerForNextAttack();

            var hit = Physics.OverlapSphere(transform.position, 0.8f);
            Debug.Log("hitcoll="+hit.Length);
            if (hit.Length > 0)
            {
                var buildings = hit.ToList().FindAll(f => f.transform.position.y == 0);
                var sortingBuildings = buildings.OrderBy(f => Vector3.Distance(f.transform.position, transform.position));

                foreach (var building in sortingBuildings)
                {
                    ConstructionInstance construction = building.GetComponent<ConstructionInstance>();
                    if (construction != null)
                    {
                        Debug.Log("remove "+construction.Uid);
                        PlaySound(_destroyRaft);
                        _builder.RemoveObject(construction.Uid);
                        AddToAnalytics(construction.Element);
                        SetScreenAnim(false);
                        transform.DOMoveY(transform.position.y - 0.33f, 0.2f).OnComplete(EndDestroyRaft);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Counts one more destroyed element: an existing count of 2 becomes 3, and a new element
        /// starts at 1. The value is taken out and re-added rather than updated in place.
        /// </summary>
        private void AddToAnalytics(string element)
        {
            if (_destroyedBuildings.ContainsKey(element))
            {
                var value = _destroyedBuildings.GetValueAndRemove(element);
                _destroyedBuildings.Add(element, value + 1);

                return;
            }

            _destroyedBuildings.Add(element, 1);
        }

        /// <summary>
        /// Runs as the sink tween's completion callback.
        /// </summary>
        private void EndDestroyRaft()
        {
            _enemyActionDone.Fire(_uid, TypeEndAction.AddAction);
        }


        /// <summary>
        /// Removes every construction on layer 0 within 0.35 of the swimmer, with no height filter
        /// and no limit of one per call.
        /// </summary>
        private void KillExtraObjects()
        {
            var hit = Physics.OverlapSphere(transform.position, 0.35f);
            if (hit.Length > 0)
            {
                foreach (var collider in hit)
                {
                    if (collider.gameObject.layer == 0)
                    {
                        ConstructionInstance construction = collider.GetComponent<ConstructionInstance>();
                        if (construction != null)
                        {
                            _builder.RemoveObject(construction.Uid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Caches the main camera's Animator on first use and skips it if the camera has none.
        /// Turning shake on stamps _vibrateTime with the current time so Vibration fires on a later
        /// frame; turning it off sets 0, which stops vibration.
        /// </summary>
        private void SetScreenAnim(bool cond)
        {
            if (_cameraAnimator == null)
            {
                _cameraAnimator = Camera.main.GetComponent<Animator>();
            }

            if (_cameraAnimator != null)
            {
                _cameraAnimator.SetBool("Shaking", cond);
            }

            _vibrateTime = !cond ? 0 : Time.time;
        }

        /// <summary>
        /// The check is strict, so the first pulse comes on the frame after shake starts and then
        /// every 4 s, e.g. on at t=5 pulses just after 5 and again after about 9.
        /// </summary>
        private void Vibration()
        {
            if (_vibrateTime != 0 && _vibrateTime < Time.time)
            {
                if (_settings != null)
                {
                    _settings.HandleVibration();
                }

                _vibrateTime = Time.time + 4;
            }
        }

        /// <summary>
        /// Public so callers can arm raft destruction; it is also re-armed from inside DestroyRaft.
        /// </summary>
        public void StartTimerForNextAttack()
        {
            Debug.Log("set_timer");
            _timerForNextDestroy = Time.time + _timeToDestroyRaft;
        }

        public void SetUid(string uid)
        {
            _uid = uid;
        }

        public ConstructionInstance GetNearObject()
        {
            // The swimmer's attack has no nearby-object lookup and returns null.
            return null;
        }

        public void StartAnimation(string trigger, System.Action endAnimation = null)
        {
        }

        /// <summary>
        /// Compares straight-line distance to the player and includes the boundary, so a distance
        /// exactly equal to the range counts as near.
        /// </summary>
        private bool CheckPlayerNear()
        {
            var magnitude = (transform.position - _player.Position).magnitude;
            return magnitude <= _attackDistance;
        }

        /// <summary>
        /// Does nothing while paused and fetches the AudioSource on first use.
        /// </summary>
        private void PlaySound(AudioClip clip)
        {
            if (_isPause)
                return;

            if (_audio == null)
            {
                _audio = GetComponent<AudioSource>();
            }

            _audio.PlayOneShot(clip);
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
        }

        private void SetAnimationSpeed(float speed)
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            // An animator whose speed is 0 is left at 0, so this call never restarts a frozen
            // animator.
            if (_animator != null && _animator.speed != 0)
            {
                _animator.speed = speed;
            }
        }

        /// <summary>
        /// Clears the raft timer and the attack flag so Update goes idle. It then reports the fight
        /// as won and sends the destroyed-building counts.
        /// </summary>
        public void Stop()
        {
            SetScreenAnim(false);
            _timerForNextDestroy = 0;
            _isAttack = false;

            _analytics.Event("fight.end", new Dictionary<string, object>()
            {
                {"result", "win"}
            });

            _analytics.Event("fight.damage", _destroyedBuildings);
        }

        /// <summary>
        /// Repeated calls are ignored. DOPause freezes tweens on this transform, such as the sink,
        /// and turning shake off also stops vibration.
        /// </summary>
        public void Pause()
        {
            if (_isPause)
                return;

            transform.DOPause();
            _isPause = true;
            SetScreenAnim(false);

            if (_audio != null)
            {
                _audio.Pause();
            }
        }

        /// <summary>
        /// Shake, and with it vibration, comes back only if the attack is still running.
        /// </summary>
        public void Resume()
        {
            if (!_isPause)
                return;

            transform.DOPlay();
            _isPause = false;
            if (_audio != null)
            {
                _audio.UnPause();
            }

            if (_isAttack)
            {
                SetScreenAnim(true);
            }
        }
        /// <summary>
        /// Plays the attack sound; nothing plays while paused.
        /// </summary>
        public void Shot()
        {
            PlaySound(_attackSound);
        }
    }
}
