namespace LocalPushNotification
{
    /// <summary>The device's local notifications: one of each id can be waiting at a time.</summary>
    public interface ILocalPush
    {
        /// <summary>Shows the notification after the delay.</summary>
        void SendPush(LocalPushIDs id, string title, string message, long delay);

        /// <summary>Shows the notification after the start delay, then again every repeat delay.</summary>
        void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay);

        /// <summary>Shows the notification in that many hours.</summary>
        void SendPushInHour(LocalPushIDs id, string title, string message, int hour);

        void CancelPush(LocalPushIDs id);

        void CancelAllPush();
    }
}
