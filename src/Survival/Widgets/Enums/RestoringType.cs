namespace Survival.Widgets.Enums
{
    /// <summary>The status a restore button of the status bar raises by video.</summary>
    public enum RestoringType
    {
        /// <summary>
        /// Declaration order sets the values: Hunger is 0 and Thirst is 1.
        /// </summary>
        Hunger,
        Thirst
    }
}
