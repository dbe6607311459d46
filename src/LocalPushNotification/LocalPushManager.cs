/*
 * Schedules localized local pushes only when they would arrive inside a configured daytime window.
 * Message text is looked up under the key LocalPush. followed by an index, which is either given
 * or drawn at random below PushCount. The text is sent with an empty title through
 * LocalPushController, which forwards it to the platform provider.
 */
using System;
using UnityEngine;

using Acme.Localization.Interfaces;

namespace LocalPushNotification
{
    public class LocalPushManager
    {
        private readonly ILocalization _localizatioin;
        private readonly LocalPushController _controller;
        private readonly Settings _settings;

        [Zenject.Inject]
        public LocalPushManager(ILocalization localizatioin, LocalPushController controller, Settings settings)
        {
            _localizatioin = localizatioin;
            _controller = controller;
            _settings = settings;
        }

        public void CreatePushByIndex(LocalPushIDs id, int pushIndex, long delay)
        {
            // Pushes that would land outside the window are dropped without notice.
            if (!CheckPrimeTime(delay))
                return;
            _controller.SendPush(id, string.Empty, _localizatioin.Get("LocalPush." + pushIndex), delay);
        }

        public void CreateRandomPush(LocalPushIDs id, long delay)
        {
            if (!CheckPrimeTime(delay))
                return;
            var rnd = new System.Random();
            // Random.Next(PushCount) yields 0 to PushCount-1, and a PushCount of 0 always gives
            // index 0.
            var pushIndex = rnd.Next(_settings.PushCount);
            _controller.SendPush(id, string.Empty, _localizatioin.Get("LocalPush." + pushIndex), delay);
        }

        public void CreateRandomPushInHour(LocalPushIDs id, int hour)
        {
            if (!CheckPrimeTimeInHour(hour))
                return;
            var rnd = new System.Random();
            var pushIndex = rnd.Next(_settings.PushCount);
            _controller.SendPushInHour(id, string.Empty, _localizatioin.Get("LocalPush." + pushIndex), hour);
        }

        public void CancelPush(LocalPushIDs id)
        {
            _controller.CancelPush(id);
        }

        public void CancelAllPush()
        {
            _controller.CancelAllPush();
        }

        private bool CheckPrimeTime(long delay)
        {
            var now = DateTime.Now;
            // Here delay is read as minutes. Example: at 21:30 with a delay of 60 the push lands
            // at 22:30, hour 22, which fails when MaxHour is 21.
            now = now.AddMinutes(delay);
            // Both bounds are inclusive and the check does not wrap past midnight, so a MinHour
            // above MaxHour rejects every time.
            return now.Hour <= _settings.MaxHour && now.Hour >= _settings.MinHour;
        }

        private bool CheckPrimeTimeInHour(int hour)
        {
            var now = DateTime.Now;
            // Here the argument is an offset in hours from now, not an hour of the day.
            now = now.AddHours(hour);
            return now.Hour <= _settings.MaxHour && now.Hour >= _settings.MinHour;
        }

        [Serializable]
        public class Settings
        {
            [Header("Прайм-тайм")]
            public int MaxHour;
            public int MinHour;
            [Header("Количество случайных пушей")]
            public int PushCount;
            [Header("Индекс пуша для путешествия на остров")]
            public int JourneyPushIndex;
            [Header("Время отправки 1 и 2 пуша")]
            public int FirstPushTime;
            public int SecondPushTime;
        }

    }
}
