/*
 * Serializable key and long value pair, used by Station.Entries.
 */
using UnityEngine;

namespace Survival.Models
{
    [System.Serializable]
    public class LongEntry
    {
        public string Key;
        public long Value;
    }
}
