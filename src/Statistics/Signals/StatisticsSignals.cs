using Statistics.Models;
using Zenject;

namespace Statistics.Signals
{
    /// <summary>Adds one to the statistic of that key.</summary>
    public class StatisticsInc : Signal<string, StatisticsInc>
    {
    }

    /// <summary>Adds an amount to the statistic of that key.</summary>
    public class StatisticsAdd : Signal<string, double, StatisticsAdd>
    {
    }

    /// <summary>A listened statistic changed: its key and its (local) entry.</summary>
    public class StatisticEvent : Signal<string, StatisticEntry, StatisticEvent>
    {
    }
}
