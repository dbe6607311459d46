/*
 * Drives the player's hunger, thirst and health. Tick adds frame time to the hunger and thirst
 * timers, LateStep updates all three statuses unless paused, and consumed items apply their
 * health, thirst and hunger deltas. Hunger and thirst report damage through the Damage signal,
 * which lowers health, fires Die at zero, vibrates and records a per-kind damage statistic.
 * Subscriptions start in the constructor and are removed when the level unloads.
 */
using Setting.Models;
using Spreadsheets.Stepables;
using Statistics.Signals;
using Survival.Models;
using Survival.Signals;
using Things.Models;
using UnityEngine;
using Zenject;
using LoadLevelManager.Signals;

namespace Survival.Windows
{
    public class PlayerStatusManager : ILateStepable, ITickable
    {
        private readonly PlayerStatus _status;
        private readonly Consume _consume;
        private readonly Die _die;
        private readonly Damage _damage;
        private readonly Installers.Pause _onPause;
        private readonly StatisticsAdd _onStatisticsAdd;
        private readonly GameSettings _settings;
        private readonly UnloadLevel _unLoadLevel;
        /// <summary>
        /// Mirrors the last pause signal and gates LateStep.
        /// </summary>
        private bool _isPause;

        public PlayerStatusManager(
            PlayerStatus status,
            Consume consume,
            Die die,
            Damage damage,
            Installers.Pause onPause,
            StatisticsAdd onStatisticsAdd,
            GameSettings settings,
            UnloadLevel unLoadLevel)
        {
            _status = status;
            _consume = consume;
            _die = die;
            _damage = damage;
            _onPause = onPause;
            _onStatisticsAdd = onStatisticsAdd;
            _settings = settings;
            _unLoadLevel = unLoadLevel;

            _damage.Listen(OnDamage);
            _onPause.Listen(OnPause);
            // Init runs after the damage and pause handlers are attached.
            Init();
        }

        private void OnPause(bool onPause)
        {
            _isPause = onPause;
            _status.Hunger.OnPause(onPause);
            _status.Thirst.OnPause(onPause);
            _status.Health.OnPause(onPause);
        }

        private void OnDamage(string kind, int amount)
        {
            _status.Health.Apply(-amount);
            // Die fires only when health is exactly zero after the damage is applied.
            if (_status.Health.Value == 0)
                _die.Fire(kind);
            _settings.HandleVibration();
            // Damage of kind "Hunger" is recorded as "player.damage.hunger".
            _onStatisticsAdd.Fire("player.damage." + kind.ToLower(), amount);
        }

        private void Init()
        {
            // Hunger and thirst call Damage.Fire directly, so their damage passes through OnDamage
            // like any other damage.
            _status.Hunger.Listen(_damage.Fire);
            _status.Thirst.Listen(_damage.Fire);
            _consume.Listen(OnConsume);

            _unLoadLevel.Listen(Dispose);
        }

        private void Dispose()
        {
            // Hunger and thirst are unlistened with no argument, unlike the signal subscriptions.
            _status.Hunger.Unlisten();
            _status.Thirst.Unlisten();
            _consume.Unlisten(OnConsume);
            _damage.Unlisten(OnDamage);
            _onPause.Unlisten(OnPause);

            _unLoadLevel.Unlisten(Dispose);
        }

        /// <summary>
        /// Always false, so the stepper never skips this object; pausing is handled by _isPause in
        /// LateStep.
        /// </summary>
        public bool IsPaused => false;

        public void LateStep()
        {
            if (_isPause)
                return;

            // Updated in the order hunger, thirst, then health.
            _status.Hunger.Update();
            _status.Thirst.Update();
            _status.Health.Update();
        }

        private void OnConsume(Item item)
        {
            _status.Health.Apply(item.OnConsume.Health);
            _status.Thirst.Apply(item.OnConsume.Thirst);
            _status.Hunger.Apply(item.OnConsume.Hunger);
        }

        public void Tick()
        {
            // Tick is not gated by _isPause, so the timers keep growing while the game is paused.
            _status.Hunger.Timer += Time.deltaTime;
            _status.Thirst.Timer += Time.deltaTime;
        }
    }
}
