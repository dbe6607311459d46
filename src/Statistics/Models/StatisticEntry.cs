/*
 * A serializable counter record: Add builds up the running figures, the indexer reads one of them
 * by ValueKeyEnum, and Copy takes a snapshot, which StatisticsManager uses to remember what its
 * global entries already hold.
 */
using System;
using Quests.Enums;

namespace Statistics.Models
{
    /// <summary>One counter of the statistics: the sum of what was added, how many times, and the last amount.</summary>
    [Serializable]
    public class StatisticEntry
    {
        public string Key;
        public double Total;
        public int Count;
        public double Last;

        public StatisticEntry()
        {
        }

        public StatisticEntry(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Any key other than Count or Last reads Total.
        /// </summary>
        public double this[ValueKeyEnum key]
        {
            get
            {
                switch (key)
                {
                    case ValueKeyEnum.Count: return Count;
                    case ValueKeyEnum.Last: return Last;
                    default: return Total;
                }
            }
        }

        /// <summary>
        /// For example, Add(3) then Add(5) leaves Total 8, Count 2 and Last 5.
        /// </summary>
        public void Add(double amount)
        {
            Total += amount;
            Count++;
            Last = amount;
        }

        public StatisticEntry Copy() => new StatisticEntry(Key) { Total = Total, Count = Count, Last = Last };

        public override string ToString() => $"{Key}: total {Total}, count {Count}, last {Last}";
    }
}
