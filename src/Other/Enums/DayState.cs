namespace Other.Enums
{
    /// <summary>The part of the world's day the sun is in (the "Day" observable that the night lights follow).</summary>
    public enum DayState
    {
        Day,
        /// <summary>
        /// Sun switches to this once its state passes 0.6.
        /// </summary>
        Night
    }
}
