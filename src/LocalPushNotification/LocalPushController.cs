/*
 * A thin layer over the injected ILocalPush provider. Every send call is forwarded unchanged and
 * then reported to analytics, while cancel calls are only forwarded.
 */
using System.Collections.Generic;
using Acme.Analytics;

namespace LocalPushNotification
{
    public class LocalPushController
    {
        private readonly ILocalPush _provider;
        private readonly AnalyticsManager _analyticsManager;

        [Zenject.Inject]
        public LocalPushController(ILocalPush provider, AnalyticsManager analyticsManager)
        {
            _provider = provider;
            _analyticsManager = analyticsManager;
        }

        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
            _provider.SendPush(id, title, message, delay);
            SendAnalytics(title, message);
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay)
        {
            _provider.SendRepeatPush(id, title, message, startDelay, repeatDelay);
            SendAnalytics(title, message);
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
            _provider.SendPushInHour(id, title, message, hour);
            SendAnalytics(title, message);
        }

        public void CancelPush(LocalPushIDs id)
        {
            _provider.CancelPush(id);
        }

        public void CancelAllPush()
        {
            _provider.CancelAllPush();
        }

        private void SendAnalytics(string title, string message)
        {
            // The event has a single entry keyed by the title, with the message as its value, so
            // title must not be null; by this point the provider has already been called.
            _analyticsManager.Event("push.send", new Dictionary<string, object>
            {
                { title, message }
            });
        }
    }
}
