// Stand-in for the Acme analytics service (Acme.Analytics.AnalyticsManager): records every event asked for, so tests can read them.
using System.Collections.Generic;
using System.Linq;

namespace Acme.Analytics
{
    public class AnalyticsManager
    {
        /// <summary>Every event sent by any AnalyticsManager, oldest first (tests clear it when they start).</summary>
        public static readonly List<(string Name, Dictionary<string, object> Parameters)> Events =
            new List<(string Name, Dictionary<string, object> Parameters)>();

        public void Event(string name, Dictionary<string, object> parameters = null) =>
            Events.Add((name, parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)));

        /// <summary>Events whose parameters are all of one other type (counts per building, …).</summary>
        public void Event<T>(string name, Dictionary<string, T> parameters) =>
            Event(name, parameters.ToDictionary(p => p.Key, p => (object)p.Value));
    }
}
