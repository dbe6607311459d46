/*
 * Base view for damageable enemies. It plays a hurt sound and manages an enemy map marker plus a
 * loot marker that opens the drop container, and each frame it scales and lifts those markers by
 * distance to the player. It also drives a once-per-second health-restore callback, a
 * shallow-water sink-and-bob tween, and a death animation whose end callback is tied to a
 * game-timer id. SetModel must be called before the marker methods, since both marker ids and the
 * enemy icon come from the model.
 */
using System;
using Survival.Models;
using DamageSystem.Interfaces;
using DefaultNamespace.Survival.Ai.Enemy;
using DG.Tweening;
using Markers.Models;
using Markers.Signals;
using UnityEngine;
using Zenject;
using Time = UnityEngine.Time;

namespace Survival.Ai.Enemy
{
    public partial class BaseDamageableView : MonoBehaviour, IDamage
    {
        [Inject] protected ListenMarker _listenMarker;
        [Inject] protected UnlistenMarker _unlistenMarker;
        [Inject] private Survival.Controllers.DropContainerManager _containerManager;
        [Inject] private Survival.Views.Movement _player;
        [Inject] private Acme.Utils.GameTimer _gameTimer;
        [Inject] private Installers.EndGameTimer _endGameTimer;

        /// <summary>The point the enemy's health bar and markers hang over.</summary>
        public Transform BaseTransform;

        [SerializeField] private AudioClip _getDamageSound;
        /// <summary>
        /// Distance band for marker scaling: at or inside _minDistance markers use _maxScale and
        /// _minDelta, at or beyond _maxDistance they use _minScale and _maxDelta, and in between
        /// the values are linear.
        /// </summary>
        [SerializeField] private float _minDistance;
        [SerializeField] private float _maxDistance;
        [SerializeField] private float _minScale;
        [SerializeField] private float _maxScale;
        [SerializeField] private float _minDelta;
        [SerializeField] private float _maxDelta;

        protected EnemyModel _model;
        protected Marker _markerForEnemy;
        protected Marker _markerForPickUp;
        private AudioSource _audio;
        /// <summary>
        /// End time of the restore in Time.time units; zero means no restore is running.
        /// </summary>
        private float _timeForRestoreHP;
        private float _startTimeRestoreHP;
        private Action<bool> _restoreHP;
        /// <summary>
        /// Game-timer id of the pending death callback; zero means none, which OnEndDieAnimation
        /// relies on.
        /// </summary>
        private int _idDie;
        private Action _dieAnimation;

        public virtual void OnDamage()
        {
            if (_getDamageSound != null)
            {
                PlaySound(_getDamageSound);
            }
        }

        public virtual void OnDie()
        {
        }

        public void SetModel(EnemyModel model)
        {
            _model = model;
        }

        public virtual void CreateMarkerForPickUp()
        {
            if (_model == null)
            {
                Debug.LogError("Set Model for Set Marker");
                return;
            }

            if (_markerForPickUp == null)
            {
                // The pickup marker and the enemy marker are built with the same id.
                _markerForPickUp = new Marker($"{_model.Uid}{gameObject.GetInstanceID()}", "icon_loot_01",
                    transform.position,
                    6, new Color(0.15294118f, 0.654902f, 0.019607844f, 1),
                    new Color(0.15294118f, 0.654902f, 0.019607844f, 1), true, true, true, PickUp);

                _listenMarker.Fire(_markerForPickUp);
            }
        }

        protected void PickUp()
        {
            _containerManager.OpenContainer(gameObject);
        }

        public virtual void CreateEnemyMarker(bool pulse)
        {
            if (_markerForEnemy == null)
            {
                _markerForEnemy = new Marker($"{_model.Uid}{gameObject.GetInstanceID()}",
                    _model.Icon,
                    transform.position,
                    0.1f, new Color(0.83137256f, 0.09411765f, 0.09411765f),
                    new Color(0.83137256f, 0.09411765f, 0.09411765f), pulse, 0.66f);

                _listenMarker.Fire(_markerForEnemy);
            }
        }

        public void DestroyEnemyMarker()
        {
            if (_markerForEnemy != null)
            {
                _unlistenMarker.Fire(_markerForEnemy);
                _markerForEnemy = null;
            }
        }

        public virtual void OnPickup()
        {
            if (_markerForPickUp != null)
            {
                _unlistenMarker.Fire(_markerForPickUp);
                _markerForPickUp = null;
            }
        }

        public void DrownShallowly()
        {
            // Sinks only where no foundation, station or default collider lies within 0.3 units.
            if (Physics.OverlapSphere(transform.position, 0.3f,
                    LayerMask.GetMask("Foundation", "Station", "Default")).Length == 0)
            {
                // Moves to world height -0.4 over 2.5 seconds, then starts bobbing.
                transform.DOMoveY(-0.4f, 2.5f).OnComplete(() => { Float(0.03f, 1.5f); });
            }
        }

        private void Float(float delta, float time)
        {
            // Each tween schedules the next one with the sign of delta flipped, so the body bobs
            // 0.03 up and down every 1.5 seconds for as long as the tweens run.
            transform.DOMove(transform.position + Vector3.up * delta,
                    time)
                .OnComplete(() => { Float(-delta, time); });
        }

        public void RestoreHP(float timeForRestoreToFull, Action<bool> restore)
        {
            Debug.Log("RESTORE HP");
            // Example: a call at Time.time 10 with 3 seconds gives an end time of 13. Update then
            // invokes the callback with false about once a second, and with true on the tick at or
            // after 13, which stops the restore.
            _timeForRestoreHP = timeForRestoreToFull + Time.time;
            _startTimeRestoreHP = Time.time;
            _restoreHP = restore;
        }

        public void StopRestoreHP()
        {
            // Zeroing the end time stops Update's ticks without calling the callback.
            _timeForRestoreHP = 0;
        }

        private void PlaySound(AudioClip clip)
        {
            if (_audio == null)
            {
                _audio = GetComponent<AudioSource>();
            }

            if (_audio != null)
            {
                _audio.PlayOneShot(clip);
            }
        }

        protected void Update()
        {
            if (_markerForPickUp != null)
            {
                // ShowMarker runs after this line and sets the final position and scale for both
                // markers.
                _markerForPickUp.Position = transform.position + Vector3.up * 1f;
            }

            ShowMarker(_markerForEnemy);
            ShowMarker(_markerForPickUp);

            if (_timeForRestoreHP > 0)
            {
                var delta = Time.time - _startTimeRestoreHP;

                // The tick base is reset to the current frame time, so ticks are at least one
                // second apart and can drift later by part of a frame.
                if (delta >= 1)
                {
                    _startTimeRestoreHP = Time.time;
                    if (_startTimeRestoreHP >= _timeForRestoreHP)
                    {
                        _timeForRestoreHP = 0;
                        _restoreHP.Invoke(true);
                    }
                    else
                    {
                        _restoreHP.Invoke(false);
                    }
                }
            }
        }

        private void ShowMarker(Marker marker)
        {
            if (marker != null)
            {
                float scale;
                float deltaY;
                var distance = Vector3.Distance(_player.Position, transform.position);

                if (distance <= _minDistance)
                {
                    scale = _maxScale;
                    deltaY = _minDelta;
                }
                else if (distance >= _maxDistance)
                {
                    scale = _minScale;
                    deltaY = _maxDelta;
                }
                else
                {
                    // Straight-line interpolation between the two ends of the band: with distances
                    // 2 and 10 and scales 0.5 and 1.5, a distance of 6 gives 1.0. This branch only
                    // runs when the distance lies strictly between the two limits, so the
                    // denominator is never zero.
                    scale = (-(_minScale - _maxScale) * distance - (_maxDistance * _maxScale - _minDistance * _minScale)) /
                            (_minDistance - _maxDistance);
                    deltaY = (-(_maxDelta - _minDelta) * distance - (_maxDistance * _minDelta - _minDistance * _maxDelta)) /
                             (_minDistance - _maxDistance);
                }

                marker.Scale = scale;
                // Markers follow BaseTransform, lifted by the interpolated offset.
                marker.Position = BaseTransform.position + Vector3.up * deltaY;
            }
        }

        public void StartDieAnimation(string trigger, float delay,System.Action endAnimation = null)
        {
            Animator animator = GetComponent<Animator>();
            if(animator != null)
                animator.SetTrigger(trigger);

            if (endAnimation != null)
            {
                // The returned timer id is matched later in OnEndDieAnimation; without an end
                // callback no timer is started.
                _idDie = _gameTimer.Start(delay, true);
                _dieAnimation = endAnimation;
            }
        }

        void Start()
        {
            _endGameTimer.Listen(OnEndDieAnimation);
        }

        private void OnDestroy()
        {
            _endGameTimer.Unlisten(OnEndDieAnimation);
        }
        private void OnEndDieAnimation(int index)
        {
            Debug.Log($"index = {index}");
            // Any finished game timer raises this signal, so the callback runs only for the id
            // stored for this enemy's death.
            if (index != 0 && index == _idDie)
            {
                _dieAnimation.Invoke();
            }
        }

    }
}
