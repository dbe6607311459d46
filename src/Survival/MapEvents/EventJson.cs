using System;

namespace Survival.MapEvents
{
    /// <summary>A started expedition as saved: uid, end time, started, rewards, dublon price, required hunger and thirst.</summary>
    [Serializable]
    public class EventJson
    {
        public string U;
        public long T;
        public bool S;
        public string[] R;
        public int D;
        /// <summary>
        /// Index 0 holds hunger and index 1 holds thirst, as in EventData.Required.
        /// </summary>
        public int[] Q = new int[2];
    }
}
