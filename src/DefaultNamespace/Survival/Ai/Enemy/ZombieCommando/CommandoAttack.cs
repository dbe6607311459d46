/*
 * Attack behaviour of a commando zombie that hits the player and destroys constructions around it.
 * MeleeAttack parses range, damage and rate, turns on camera shaking and starts Update's per-frame
 * loop. While attacking, Update levels the zombie's pitch and ends the action if the spot just
 * above it is blocked or it is below y 0. On frames with damage pending, it removes nearby
 * constructions through Builder, then hits the player if the player is in range. Each ending in
 * Update clears _isAttack and fires EnemyActionDone with the uid, with no turn toward the player.
 * Removed elements are counted by name, and Stop sends the counts to analytics with a won-fight
 * event.
 */
using System;
using System.Collections.Generic;
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DG.Tweening;
using ModestTree;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieCommando
{
    public partial class CommandoAttack : MonoBehaviour, IEnemyAttack, IEnemyAct
    {
        [Zenject.Inject] private global::Survival.Signals.EnemyActionDone _enemyActionDone;
        [Zenject.Inject] private global::Survival.Signals.Damage _damage;
        [Zenject.Inject] private global::Survival.Signals.DamageWithPosition _damageWithPosition;
        [Zenject.Inject] private Builder _builder;
        [Zenject.Inject] private global::Survival.Views.Movement _player;
        [Zenject.Inject] private Acme.Analytics.AnalyticsManager _analytics;

        [SerializeField] private AudioClip _attackSound;
        /// <summary>
        /// Seconds after StartTimerForNextAttack at which Update ends the attack.
        /// </summary>
        [SerializeField] private float _timeToAttackRaft;

        private string _uid;
        private AudioSource _audio;
        private Animator _cameraAnimator;
        private bool _isPause;
        private bool _isAttack;
        private bool _isAttackPlayer;
        private bool _isAlreadyKickPlayer;
        private float _attackDistance;
        private int _damageToPlayer;
        private float _timeToNextPlayerAttack;
        private float _countTime;
        private float _timerForBeginAttack;
        /// <summary>
        /// Counts removed constructions by element name across all attacks of this component. The
        /// counts are sent as-is with the damage event in Stop.
        /// </summary>
        private readonly Dictionary<string, int> _destroyedBuildings = new Dictionary<string, int>();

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
            // Range, damage and attacks per second as in the plain zombie; for example "2" gives a
            // 0.5 s gap. A fourth entry of any value makes this a player attack, in which case
            // losing the player ends the action.
            _attackDistance = float.Parse(parameters[0]);
            _damageToPlayer = int.Parse(parameters[1]);
            _timeToNextPlayerAttack = 1 / float.Parse(parameters[2]);
            _countTime = 0;
            _isAttackPlayer = parameters.Length > 3 ? true : false;
            if (_isAttackPlayer)
            {
                // Clearing the timer cancels any raft deadline set earlier by
                // StartTimerForNextAttack.
                _timerForBeginAttack = 0f;
            }
        }

        private void Update()
        {
            if (_isPause)
                return;
            
            if (_isAttack)
            {
                // direction

                if (transform.eulerAngles.x < -20 || transform.eulerAngles.x > 25)
                {
                    // When the pitch leaves the allowed band, it eases back to 0 over 0.7 s while
                    // yaw and roll are kept.
                    transform.DORotate(new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z), .7f);
                }
                
                // A blocking collider just above the zombie, or a position below y = 0, ends the
                // action at once.
                if (!IsCanMove() || transform.position.y < 0 )
                {
                    _isAttack = false;
                    _countTime = 0;
                    _enemyActionDone.Fire(_uid, TypeEndAction.Done);
                    return;
                }
                
                // There is no return after this deadline, so the damage step below still runs in
                // this frame.
                if (_timerForBeginAttack != 0 && _timerForBeginAttack < Time.time)
                {
                    _timerForBeginAttack = 0f;
                    _isAttack = false;
                    _enemyActionDone.Fire(_uid, TypeEndAction.Done);
                }
                
                if (_damageToPlayer != 0)
                {
                    // Constructions are removed only on frames where damage is still pending, that
                    // is, before the hit lands.
                    KillExtraObjects();
                    if (CheckPlayerNear())
                    {
                        Debug.Log($"attack = {_damageToPlayer}");
                        // Damage is fired once and then zeroed, so each MeleeAttack hits the
                        // player at most once.
                        _damage.Fire("Zombie", _damageToPlayer);
                        if (!_isAlreadyKickPlayer)
                        {
                            _isAlreadyKickPlayer = true;
                            _analytics.Event("fight.attack");
                        }
                        
                        _damageWithPosition.Fire("Zombie", _damageToPlayer, transform.position);
                        _damageToPlayer = 0;
                        _countTime = _timeToNextPlayerAttack + Time.time;
                    }
                    else if(_isAttackPlayer)
                    {
                        // A player attack ends as soon as the player is out of range. Other
                        // attacks keep waiting with damage pending and clear constructions each
                        // frame.
                        Debug.Log("1");
                        _isAttack = false;
                        _countTime = 0;
                        _enemyActionDone.Fire(_uid, TypeEndAction.Done);
                    }
                }
                else if (_countTime != 0 && Time.time > _countTime)
                {
                    // After the hit, the attack ends one rate interval after it landed.
                    _isAttack = false;
                    _countTime = 0;
                    _enemyActionDone.Fire(_uid, TypeEndAction.Done);
                }
            }
        }

        private bool IsCanMove()
        {
            // Probes a 0.1-radius sphere 0.3 units above the zombie. An empty result, or only
            // colliders on layers 10 and 18 or named Water, lets it continue; any other collider
            // blocks.
            var pos = transform.position + Vector3.up * 0.3f;
            var colliders = Physics.OverlapSphere(pos, 0.1f);
            if (colliders.Length == 0)
            {
                Debug.Log("пусто");
                return true;
            }
            
            foreach (var collider in colliders)
            {
                if (collider.gameObject.layer != 10 && 
                    collider.gameObject.layer != 18 && 
                    collider.gameObject.name != "Water")
                {
                    return false;
                }
            }
            
            return true;
        }

        private void KillExtraObjects()
        {
            // Only layer-0 colliders that carry a ConstructionInstance are removed, by Uid through
            // Builder, and each removal is counted.
            var colliders = Physics.OverlapSphere(transform.position, 0.35f);
            if (colliders.Length > 0)
            {
                foreach (var collider in colliders)
                {
                    if (collider.gameObject.layer == 0)
                    {
                        var construction = collider.GetComponent<ConstructionInstance>();
                        if (construction != null)
                        {
                            _builder.RemoveObject(construction.Uid);
                            AddToAnalytics(construction.Element);
                        }
                    }
                }
            }
        }

        private void AddToAnalytics(string element)
        {
           
            // The count is incremented by removing and re-adding the entry: a first "wall" stores
            // 1, and the next makes it 2.
            if (_destroyedBuildings.ContainsKey(element))
            {
                var number = _destroyedBuildings.GetValueAndRemove(element);
                _destroyedBuildings.Add(element, number + 1);
            }
            else
            {
                _destroyedBuildings.Add(element, 1);
            }
        }

        private void SetScreenAnim(bool cond)
        {
            if(_cameraAnimator == null)
                _cameraAnimator = Camera.main.GetComponent<Animator>();
            // A main camera without an Animator is tolerated here; the shaking is then simply
            // skipped.
            if(_cameraAnimator != null)
                _cameraAnimator.SetBool("Shaking", cond);
        }

        public void StartTimerForNextAttack()
        {
            // This sets the deadline checked in Update. A later CheckParameters with a fourth
            // entry clears it.
            _timerForBeginAttack = Time.time + _timeToAttackRaft;
        }


        public void SetUid(string uid)
        {
            _uid = uid;
        }

        public void StartAnimation(string trigger, Action endAnimation = null)
        {
        }
     

        private bool CheckPlayerNear()
        {
            var distance = (transform.position - _player.transform.position).magnitude;
            return distance <= _attackDistance;
        }
        

        private void PlaySound(AudioClip clip)
        {
            if(_isPause)
                return;
            if (_audio == null)
                _audio = GetComponent<AudioSource>();
            _audio.PlayOneShot(clip);
        }

        public ConstructionInstance GetNearObject()
        {
            return null;
        }

        public void Listen()
        {
            
        }

        public void Unlisten()
        {
            
        }

        public void Stop()
        {
            SetScreenAnim(false);
            _isAttack = false;
            
            // Stop always reports the result as win and does not fire EnemyActionDone.
            _analytics.Event("fight.end", new Dictionary<string, object>
            {
                { "result", "win" }
            });
            // The dictionary is not cleared, so a later Stop reports the accumulated totals again.
            _analytics.Event("fight.damage", _destroyedBuildings);
        }

        public void Pause()
        {
            // Unity's null checks make Pause a no-op once the component or its object is
            // destroyed.
            if(this == null || gameObject == null)
                return;
            if(_isPause)
                return;

            // DOPause freezes the pitch-levelling tween. Shaking stays off until Resume, which
            // restores it only while the attack is still running.
            transform.DOPause();
            _isPause = true;
            SetScreenAnim(false);
            
            if(_audio != null)
                _audio.Pause();
        }

        public void Resume()
        {
            if (!_isPause)
                return;

            transform.DOPlay();
            _isPause = false;
            
            if(_audio != null)
                _audio.UnPause();
            
            if(_isAttack)
                SetScreenAnim(true);
        }

        public void Shot()
        {
            // PlaySound skips the attack sound while paused.
            PlaySound(_attackSound);
        }
    }
}
