using Observer;
using Observer.Interfaces;
using Other.ScriptableObject;
using Save.Models;
using UnityEngine;
using Zenject;

namespace Other
{
    /// <summary>
    /// The world's clock: the "WorldTime" observable (minutes of game time, TimeSpeed of them a second) that the
    /// sun follows, and "TotalPlayerTime" (seconds played); both stand still while
    /// the game is paused. A new world starts at the settings' start hour; SetTime takes a saved player's times.
    /// </summary>
    public class WorldTimeManager : ITickable
    {
        private readonly WorldTime _settings;
        private readonly IObserver<float> _worldTime;
        private readonly IObserver<float> _totalPlayerTime;
        private bool _isPause;

        public WorldTimeManager(ObserverManager observerManager, WorldTime settings, Installers.Pause onPause)
        {
            _settings = settings;
            _worldTime = observerManager.GetObserver<float>("WorldTime");
            _totalPlayerTime = observerManager.GetObserver<float>("TotalPlayerTime");
            _worldTime.SetValue(StartTime);
            onPause.Listen(OnPause);
        }

        private float StartTime => _settings.StartHour * 60f;

        public void SetTime(PlayerJson player)
        {
            _worldTime.SetValue(player.CurrentWorldTime > 0 ? player.CurrentWorldTime : StartTime);
            _totalPlayerTime.SetValue(player.TotalPlayerTime);
        }

        private void OnPause(bool isPause)
        {
            _isPause = isPause;
        }

        public void Tick()
        {
            if (_isPause)
                return;

            _worldTime.SetValue(_worldTime.Value + _settings.TimeSpeed * Time.deltaTime);
            _totalPlayerTime.SetValue(_totalPlayerTime.Value + Time.deltaTime);
        }
    }
}
