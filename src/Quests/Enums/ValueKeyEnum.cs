namespace Quests.Enums
{
    /// <summary>Which value of a statistic entry a quest condition counts (see Statistics.Models.StatisticEntry).</summary>
    public enum ValueKeyEnum
    {
        /// <summary>The sum of every amount added.</summary>
        Total,
        /// <summary>How many times something was added.</summary>
        Count,
        /// <summary>The last amount added.</summary>
        Last
    }
}
