/*
 * Base class for enemy movement behaviours, parallel to the attack base. It holds movement state
 * for derived classes and itself handles only pausing, stopping and animation triggers. Pause and
 * Resume switch the Animator speed between 0 and 1 behind an _isPause guard. Stop sets a flag that
 * blocks later triggers and end-of-animation callbacks. Idle and MoveToPlayer are virtual so
 * derived classes can replace them.
 */
using System;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy
{
    public partial class UniversalMove : MonoBehaviour, IEnemyMove, IEnemyAct
    {
        [SerializeField] protected ZombieSoldier.ZombieVision[] _visions;

        protected string _uid;
        protected float _speed;
        protected float _gravity;
        protected Animator _animator;
        protected CharacterController _character;
        protected Action _endAnimation;
        protected Action _startAttack;
        protected Vector3 _moveDirection;
        protected float _attackDistance;
        protected bool _movePlayer;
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
            // Nothing here resets _isStop, so a stopped mover ignores StartAnimation for the rest
            // of its life.
            _isStop = true;
        }

        public void Pause()
        {
            // Only the first of several Pause calls freezes the animator.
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

        public virtual void Idle(params string[] parameters)
        {
        }

        public void Move(Vector3 point, float time)
        {
        }

        public void MoveToNearObject(float acceleration)
        {
        }

        public virtual void MoveToPlayer(float acceleration, Action startAttack = null)
        {
        }

        public void SetUid(string uid)
        {
            _uid = uid;
        }

        public void StartAnimation(string trigger, Action endAnimation = null)
        {
            if (_isStop)
                return;
            // The new callback replaces any earlier one that EndAnimation has not yet run.
            _endAnimation = endAnimation;
            GetAnimator().SetTrigger(trigger);
        }

        protected void EndAnimation()
        {
            // Callbacks stored before Stop are not invoked after it.
            if(_endAnimation != null && !_isStop)
                _endAnimation();
        }
        public void StartAnimation(int index, Action endAnimation = null)
        {
            
        }

        protected Animator GetAnimator()
        {
            // The Animator is cached on the first call. A destroyed component gets null here,
            // which Pause and Resume allow for.
            if (_animator == null && this != null && gameObject != null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

}
