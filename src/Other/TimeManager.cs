/*
 * Measures how long a window stayed open and reports the time as a coarse bucket in seconds. The
 * open time is static and shared by all callers.
 */
using System;

namespace Other
{
    public class TimeManager
    {
        private static readonly int[] Time = new[] { 5, 10, 15, 30, 60, 120, 600, 1200 };
        private static DateTime _openTime;
        
        public static void OpenWindow()
        {
            _openTime = DateTime.Now;
        }

        public static string CloseWindow()
        {
            double second = (DateTime.Now - _openTime).TotalSeconds;
            return RoundTime(second);
        }

        /// <summary>
        /// Returns the first bucket strictly above the value: 12.3 gives "15", exactly 10 gives
        /// "15", and 1200 or more gives "NaN".
        /// </summary>
        public static string RoundTime(double second)
        {
            var time = "NaN";
            foreach (var i in Time)
            {
                if (i > second)
                {
                    time = i.ToString();
                    break;
                }
            }

            return time;
        }
    }
}
