namespace Other.Structures
{
    /// <summary>A moment of the world's time, from the minutes of game time (the "WorldTime" observable).</summary>
    public readonly struct GameTime
    {
        public const int MinutesInDay = 24 * 60;

        private readonly float _totalMinutes;

        public GameTime(float totalMinutes)
        {
            _totalMinutes = totalMinutes;
        }

        /// <summary>The minutes since this day's midnight.</summary>
        public float TotalMinutesInThisDay => _totalMinutes % MinutesInDay;
    }
}
