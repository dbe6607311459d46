namespace LocalPushNotification
{
    /// <summary>The notification slots, numbered as the Android plugin knows them (1 to 6).</summary>
    public enum LocalPushIDs
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5,
        Sixth = 6
    }
}
