/*
 * Base class for enemy attack behaviours. It holds the state flags, the Animator lookup and the
 * audio lookup, while its interface methods do nothing or return null. Pause and Resume freeze and
 * restore the Animator by setting its speed to 0 and then 1. Stop sets a flag that blocks any
 * later animation trigger, end-of-animation callback and sound. MeleeAttack is virtual and the
 * state fields are protected, so derived classes can supply the attack itself.
 */
using System;
using UnityEngine;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using Construct.Model;

namespace DefaultNamespace.Survival.Ai.Enemy
{
    public partial class UniversalAttack : MonoBehaviour, IEnemyAttack, IEnemyAct
    {
        [Zenject.Inject] protected global::Survival.Signals.Damage _damage;
        [Zenject.Inject] protected global::Survival.Signals.DamageWithPosition _damageWithPosition;

        [SerializeField] protected ZombieSoldier.ZombieVision[] _visions;
        [SerializeField] protected AudioClip _attackSound;

        protected string _uid;
        protected Animator _animator;
        protected AudioSource _audio;
        protected CharacterController _character;
        protected Action _endAnimation;
        protected Vector3 _moveDirection;
        protected Vector3 _startPositionZombie;
        protected float _attackDistance;
        protected float _attackTimeDelay;
        protected int _attackDamage;
        protected float _timeForNextAttack;
        protected bool _isNowAttack;
        protected bool _isPause;
        protected bool _isStop;

        public void Listen()
        {
            
        }

        public void Unlisten()
        {
            
        }

        public void Stop()
        {
            // Nothing in this class clears _isStop, so stopping is one-way.
            _isStop = true;
        }

        public void Pause()
        {
            // The flag turns repeated Pause calls into no-ops, so Resume only undoes a pause that
            // really happened.
            if (_isPause)
                return;

            var animator = GetAnimator();
            if (animator != null)
                animator.speed = 0;
            _isPause = true;
        }

        public void Resume()
        {
            if (!_isPause)
                return;

            var animator = GetAnimator();
            if (animator != null)
                animator.speed = 1;
            _isPause = false;
        }

        public virtual void MeleeAttack(params string[] parameters)
        {
            
        }

        public ConstructionInstance GetNearObject()
        {
            return null;
        }

        public void StartTimerForNextAttack()
        {
        }

        public void SetUid(string uidl)
        {
            _uid = uidl;
        }

        public void StartAnimation(string trigger, Action endAnimation = null)
        {
            if (_isStop)
                return;
            // Only one callback is kept. Starting another animation replaces the previous callback
            // before it has run.
            _endAnimation = endAnimation;
            GetAnimator().SetTrigger(trigger);
        }

        protected void EndAnimation()
        {
            // This protected hook runs the callback stored by StartAnimation. After Stop, the
            // stored callback is dropped silently.
            if(_endAnimation != null && !_isStop)
                _endAnimation();
        }

        public void StartAnimation(int index, Action endAnimation = null)
        {
            
        }

        protected Animator GetAnimator()
        {
            // this != null is Unity's destroyed-object check. A destroyed component yields a null
            // animator instead of calling GetComponent, and Pause and Resume test for that.
            if (_animator == null && this != null && gameObject != null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }

        protected void PlaySound(AudioClip clip)
        {
            // Sounds are skipped while paused or stopped, and the AudioSource is fetched on first
            // use.
            if(_isPause || _isStop)
                return;
            if (_audio == null)
                _audio = GetComponent<AudioSource>();
            _audio.PlayOneShot(clip);
        }

    }
}
