/*
 * Melee attack of a zombie against the player. MeleeAttack reads range, damage and rate from
 * string parameters and turns on camera shaking; Update then does the work each frame. While
 * attacking, Update vibrates at most every 4 seconds and ends the attack as soon as the player is
 * out of range. Otherwise it deals the parsed damage once and ends one rate interval later. Ending
 * turns the zombie toward the player over 2 seconds, and only then fires EnemyActionDone with its
 * uid. Pause and Resume freeze and restore DOTween tweens on the transform, the audio and the
 * shaking. Stop reports a won fight to analytics.
 */
using System;
using System.Collections.Generic;
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieAI
{
    public partial class ZombieAttack : MonoBehaviour, IEnemyAttack, IEnemyAct
    {
        [Zenject.Inject] private global::Survival.Signals.EnemyActionDone _enemyActionDone;
        [Zenject.Inject] private global::Survival.Signals.Damage _damage;
        [Zenject.Inject] private global::Survival.Signals.DamageWithPosition _damageWithPosition;
        [Zenject.Inject] private Setting.Models.GameSettings _settings;
        [Zenject.Inject] private global::Survival.Views.Movement _player;
        [Zenject.Inject] private Acme.Analytics.AnalyticsManager _analytics;

        [SerializeField] private AudioClip _attackSound;

        private string _uid;
        private AudioSource _audio;
        private Animator _cameraAnimator;
        private bool _isPause;
        private bool _isAttack;
        private bool _isAlreadyKickPlayer;
        private float _attackDistance;
        private int _damageToPlayer;
        private float _timeToNextPlayerAttack;
        private float _countTime;
        private float _vibrateTime;

        public void MeleeAttack(params string[] parameters)
        {
            // Null parameters keep the previous values. After an earlier attack has finished,
            // damage and _countTime are both 0, so Update neither hits nor times out, and only the
            // range check can end the attack.
            CheckParameters(parameters);
            _isAttack = true;
          SetScreenAnim(true);
        }

        private void CheckParameters(string[] parameters)
        {
            if (parameters == null)
                return;
            // At least three entries are expected: range in units, damage, and attacks per second.
            // For example, parameters[2] = "2" gives a 0.5 s gap, while "0" gives positive
            // infinity, so the timeout never passes. The Parse calls throw on text that is not a
            // number.
            _attackDistance = float.Parse(parameters[0]);
            _damageToPlayer = int.Parse(parameters[1]);
            _timeToNextPlayerAttack =  1 / float.Parse(parameters[2]);
            _countTime = 0;
        }

        private void Update()
        {
            if (_isPause)
                return;
            
            if (_isAttack)
            {
                // _vibrateTime starts at 0, so the first attacking frame vibrates at once.
                Vibration();
                if (!CheckPlayerNear())
                {
                    EndAttack();
                    return;
                }
                    
                if (_damageToPlayer != 0)
                {
                    // The hit is fired on both signals with the same amount, the second one with
                    // the zombie's position. Damage is then zeroed, so each MeleeAttack hurts the
                    // player at most once.
                    _damage.Fire("Zombie", _damageToPlayer);
                    _damageWithPosition.Fire("Zombie", _damageToPlayer, transform.position);
                    _damageToPlayer = 0;
                    _countTime = _timeToNextPlayerAttack + Time.time;
                    if (!_isAlreadyKickPlayer)
                    {
                        // The attack analytics event is sent once per component, not once per hit.
                        _isAlreadyKickPlayer = true;
                        _analytics.Event("fight.attack");
                    }
                }
                else if (_countTime != 0 && Time.time > _countTime)
                {
                    // This branch is reached only after the hit, when _countTime is non-zero; a
                    // zero _countTime means no hit has landed yet.
                    EndAttack();
                }
            }
        }

        private void EndAttack()
        {
            // _isAttack is cleared first so that Update does not call EndAttack again during the
            // 2-second turn.
            _isAttack = false;
            SetScreenAnim(false);
            Debug.Log("end attack");
            // The target uses the zombie's own height, so the turn is horizontal only.
            // EnemyActionDone waits for the tween to complete.
            transform.DOLookAt(
                    new Vector3(_player.transform.position.x, transform.position.y, _player.transform.position.z),
                    2f)
                .OnComplete(ExitAttack);
        }

        private void ExitAttack()
        {
            _countTime = 0;
            _enemyActionDone.Fire(_uid, TypeEndAction.Done);
        }
        private bool CheckPlayerNear()
        {
            var distance = (transform.position - _player.Position).magnitude;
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

        public void StartTimerForNextAttack()
        {
        }

        public void SetUid(string uid)
        {
            _uid = uid;
        }

        public void StartAnimation(string trigger, Action endAnimation = null)
        {
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
        }

        private void SetScreenAnim(bool cond)
        {
            // The main camera's Animator is cached on first use. There is no null check here, so
            // the main camera must carry an Animator.
            if (_cameraAnimator == null)
                _cameraAnimator = Camera.main.GetComponent<Animator>();
            _cameraAnimator.SetBool("Shaking", cond);
        }

        private void Vibration()
        {
            // Vibration is limited to once every 4 seconds. When _settings is null, only the log
            // runs.
            if (_vibrateTime < Time.time)
            {
                if (_settings != null)
                    _settings.HandleVibration();
                Debug.Log("Zombie Vibration");
                _vibrateTime = Time.time + 4f;
            }
        }

        public void Stop()
        {
            // Stop ends the attack without the turn or EnemyActionDone, and always reports the
            // result as win.
            SetScreenAnim(false);
            _isAttack = false;

            _analytics.Event("fight.end", new Dictionary<string, object>
            {
                { "result", "win" }
            });
        }

        public void Pause()
        {
            if (_isPause)
                return;

            // Shaking is off while paused. Resume restores it only if the attack is still running.
            SetScreenAnim(false);
            // DOPause also freezes a pending DOLookAt from EndAttack, so ExitAttack is delayed
            // until Resume.
            transform.DOPause();
            _isPause = true;

            if (_audio != null)
                _audio.Pause();
        }

        public void Resume()
        {
            if (!_isPause)
                return;

            if (_isAttack)
                SetScreenAnim(true);
            transform.DOPlay();
            _isPause = false;

            if (_audio != null)
                _audio.UnPause();
        }

        public void Shot()
        {
            // PlaySound skips the attack sound while paused.
            PlaySound(_attackSound);
        }
    }
}
