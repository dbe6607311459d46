/*
 * Runs a shark enemy's attack in one of three modes chosen by MeleeAttack's first parameter:
 * "tutorial" or "normal" chew the raft, and "player" bites the player. While chewing, Update
 * pulses vibration every 4 s until _destroyTimer has passed since _startDestroy. It then plays the
 * destroy sound and reports Done. A player bite fires damage on the next frame and reports Done
 * once the bite interval ends. StartTimerForNextAttack, run by Stop and by the tutorial-done
 * signal while listening, schedules another Done after _delayForNextAttack; that Done is held back
 * while a bite is active. Pause records the time so Resume can move the chew and bite deadlines
 * forward by the paused duration.
 */
using Construct.Model;
using DG.Tweening;
using UnityEngine;
using System.Linq;
using Acme.Analytics;
using DefaultNamespace.Survival.Ai.Enemy;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using Setting.Models;
using Survival.Signals;
using Zenject;

namespace DefaultNamespace.Survival.Ai.EnemyShark
{
    public partial class SharkAttack : MonoBehaviour, IEnemyAttack, IEnemyAct
    {
        [Inject] private EnemyActionDone _enemyActionDone;
        [Inject] private TutorialDone _tutorialDone;
        [Inject] private Damage _damage;
        [Inject] private DamageWithPosition _damageWithPosition;
        [Inject] private GameSettings _settings;

        [SerializeField] private LayerMask _layerForAttack;
        [SerializeField] private AudioClip _hrumHrumRaft;
        [SerializeField] private AudioClip _destroyRaft;
        /// <summary>
        /// Chew duration in seconds for the "normal" mode.
        /// </summary>
        [SerializeField] private float _timeForDestroyRaft;
        /// <summary>
        /// Seconds from StartTimerForNextAttack until Update reports Done.
        /// </summary>
        [SerializeField] private float _delayForNextAttack;

        private string _uid;
        private AudioSource _audioSource;
        private Animator _animator;
        private Animator _cameraAnimator;
        private bool _isPause;
        private bool _isPlayerAttack;
        private int _damageToPlayer;
        /// <summary>
        /// Time.time when chewing began; 0 means the shark is not chewing.
        /// </summary>
        private float _startDestroy;
        /// <summary>
        /// Seconds of chewing before RaftDestroy runs.
        /// </summary>
        private float _destroyTimer;
        /// <summary>
        /// Absolute time after which a bite reports Done.
        /// </summary>
        private float _timeToNextPlayerAttack;
        /// <summary>
        /// Absolute time of the scheduled Done; 0 means none is pending.
        /// </summary>
        private float _timerForNextAttack;
        /// <summary>
        /// Time.time when Pause ran, used by Resume to shift deadlines.
        /// </summary>
        private float _pauseTime;
        private float _vibrateTime;

        /// <summary>
        /// The AudioSource is cached first because RaftDestroy uses it without a lookup. Shake and
        /// the looping chew sound start only for raft modes, since CheckParameters has already set
        /// _isPlayerAttack.
        /// </summary>
        public void MeleeAttack(params string[] parameters)
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }

            CheckParameters(parameters);
            GetAnimator().SetBool("Attack", true);

            if (!_isPlayerAttack)
            {
                SetScreenAnim(true);
                EnableSound(true);
            }
        }

        private Animator GetAnimator()
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }

        public void Listen()
        {
            _tutorialDone.Listen(OnTutorialDone);
        }

        public void Unlisten()
        {
            _tutorialDone.Unlisten(OnTutorialDone);
        }

        /// <summary>
        /// Called through the tutorial-done signal subscribed in Listen.
        /// </summary>
        private void OnTutorialDone()
        {
            StartTimerForNextAttack();
        }

        /// <summary>
        /// Ends both chewing and biting, stops shake and sound, and schedules the next Done.
        /// </summary>
        public void Stop()
        {
            _startDestroy = 0;
            _isPlayerAttack = false;
            SetScreenAnim(false);
            EnableSound(false);
            StartTimerForNextAttack();
        }

        public void Pause()
        {
            // Uses Unity's destroyed-object comparison so a destroyed shark is skipped.
            if (this == null || gameObject == null || gameObject.transform == null)
                return;
            if (_isPause)
            {
                return;
            }

            // DOPause freezes tweens on this transform, and animator speed 0 freezes the
            // animation.
            transform.DOPause();
            _isPause = true;
            if (_audioSource != null)
            {
                _audioSource.Pause();
            }

            SetScreenAnim(false);
            GetAnimator().speed = 0;
            _pauseTime = Time.time;
        }

        public void Resume()
        {
            if (!_isPause)
            {
                return;
            }
            // DOTogglePause flips the tweens Pause froze back to playing.
            transform.DOTogglePause();
            
            GetAnimator().speed = 1;

            _isPause = false;
            if (_audioSource != null)
            {
                _audioSource.UnPause();
            }

            if (_startDestroy > 0)
            {
                // Shifts the chew start by the pause length. Chewing from t=10, paused at 12 and
                // resumed at 20 gives a start of 18, so a 5 s chew ends at 23.
                _startDestroy += (Time.time - _pauseTime);
                SetScreenAnim(true);
            }

            if (_isPlayerAttack)
            {
                // Moves the bite deadline by the same paused duration.
                _timeToNextPlayerAttack += (Time.time - _pauseTime);
            }
        }

        private void CheckParameters(string[] parameters)
        {
            // parameters[0] must exist; any other value leaves the state unchanged.
            switch (parameters[0])
            {
                case "tutorial":
                    // A 100000000 s timer keeps chewing going until Stop clears _startDestroy.
                    _destroyTimer = 100000000;
                    _isPlayerAttack = false;
                    _startDestroy = Time.time;
                    break;
                case "normal":
                    _destroyTimer = _timeForDestroyRaft;
                    _isPlayerAttack = false;
                    _startDestroy = Time.time;
                    break;
                case "player":
                    _isPlayerAttack = true;
                    _damageToPlayer = int.Parse(parameters[1]);
                    // With "player", "20", "0.5" the bite deals 20 damage and reports Done 2 s
                    // after now.
                    _timeToNextPlayerAttack = 1 / float.Parse(parameters[2]) + Time.time;
                    break;
            }
        }

        public void StartTimerForNextAttack()
        {
            _timerForNextAttack = Time.time + _delayForNextAttack;
        }
        public void SetUid(string uid)
        {
            _uid = uid;
        }

        public void StartAnimation(string trigger, System.Action endAnimation = null)
        {
        }

        /// <summary>
        /// Caches the main camera's Animator; a main camera with an Animator is needed here because
        /// there is no null check.
        /// </summary>
        private void SetScreenAnim(bool cond)
        {
            if (_cameraAnimator == null)
            {
                _cameraAnimator = Camera.main.GetComponent<Animator>();
            }

            _cameraAnimator.SetBool("Shaking", cond);
        }

        private void Update()
        {
            if (_isPause)
                return;

            if (_startDestroy > 0)
            {
                if (_startDestroy + _destroyTimer < Time.time)
                {
                    _startDestroy = 0;
                    RaftDestroy();
                }
                else if (_vibrateTime < Time.time)
                {
                    if (_settings != null)
                    {
                        _settings.HandleVibration();
                    }

                    _vibrateTime = Time.time + 4;
                }
            }

            if (_isPlayerAttack)
            {
                // Damage fires on the first unpaused frame after the bite starts and is zeroed so
                // it fires once.
                if (_damageToPlayer != 0)
                {
                    _damage.Fire("Shark", _damageToPlayer);
                    _damageWithPosition.Fire("Shark", _damageToPlayer, transform.position);
                    _damageToPlayer = 0;
                }
                else if (Time.time > _timeToNextPlayerAttack)
                {
                    _isPlayerAttack = false;
                    _enemyActionDone.Fire(_uid,TypeEndAction.Done);
                }
            }

            // Held back during a bite; zeroing the timer makes this Done fire only once per
            // schedule.
            if (_timerForNextAttack != 0 && _timerForNextAttack < Time.time && !_isPlayerAttack)
            {
                _timerForNextAttack = 0;
                _enemyActionDone.Fire(_uid,TypeEndAction.Done);
            }
        }

        /// <summary>
        /// Plays the destroy sound and reports Done without removing any construction.
        /// </summary>
        private void RaftDestroy()
        {
            _audioSource.PlayOneShot(_destroyRaft);
            _enemyActionDone.Fire(_uid,TypeEndAction.Done);
        }

        public ConstructionInstance GetNearObject()
        {
            // Searches within 1.8 on target layers, keeps colliders at exactly y == 0 and returns
            // the nearest one's ConstructionInstance. That result is null if the nearest collider
            // has no ConstructionInstance.
            var hit = Physics.OverlapSphere(transform.position, 1.8f, _layerForAttack);
            if (hit.Length > 0)
            {
                var buildings = hit.ToList().FindAll(f => f.transform.position.y == 0);
                var betterOption = buildings.OrderBy(f => Vector3.Distance(f.transform.position, transform.position)).FirstOrDefault();
                if (betterOption != null)
                    return betterOption.GetComponent<ConstructionInstance>();
            }

            Debug.Log("[SharkAttack] Error find object for destroy");
            return null;
        }

        /// <summary>
        /// Returns quietly when there is no AudioSource. Enabling loops the chew clip and disabling
        /// stops the source.
        /// </summary>
        private void EnableSound(bool enable)
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            
            if (_audioSource == null)
            {
                return;
            }

            if (enable)
            {
                _audioSource.clip = _hrumHrumRaft;
                _audioSource.loop = true;
                _audioSource.Play();
            }
            else
            {
                _audioSource.loop = false;
                _audioSource.Stop();
            }
        }
    }
}
