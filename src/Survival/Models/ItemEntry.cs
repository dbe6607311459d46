/*
 * Serializable loot entry for one item name, with a count range, a special flag and a Chance
 * weight.
 */
using UnityEngine;

namespace Survival.Models
{
    [System.Serializable]
    public class ItemEntry : IItemEntry
    {
        public string Name;
        public int Min;
        public int Max;
        public bool IsSpecial;
        public float Chance = 1f;

        public string Uid
        {
            get { return Name; }
        }

        public int Count
        {
            // Integer Random.Range excludes its upper bound, so the +1 makes Max reachable: Min 1
            // and Max 3 yield 1 to 3, with a new roll on each read.
            get { return Random.Range(Min, Max + 1); }
        }

        public bool Special
        {
            get { return IsSpecial; }
        }
    }
}
