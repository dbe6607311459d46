/*
 * Serialized pickable that rolls its contents on each GetEntries call. It picks a count between
 * MinCommon and MaxCommon, capped by the number of items. It then draws that many distinct entries
 * by Chance weight, without replacement.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Survival.Models
{
    [System.Serializable]
    public class PickableRandom : IPickable
    {
        public string Id;
        public bool IsSpecial;

        public List<ItemEntry> Items;

        public bool IsAvailable;

        public int MinCommon = 1;
        public int MaxCommon = 1;

        public string Uid
        {
            get { return Id; }
        }

        public bool Special
        {
            get { return IsSpecial; }
        }

        public float ChanceToSpawn = 1f;

        public IEnumerable<IItemEntry> GetEntries()
        {
            // Works on a copy, so PickEntries can remove picked entries without changing Items.
            var candidates = new List<ItemEntry>();
            foreach (var item in Items)
            {
                candidates.Add(item);
            }

            // For example, MinCommon 1 and MaxCommon 3 with two Items yields 1 or 2 entries.
            int common = Mathf.Min(Random.Range(MinCommon, MaxCommon + 1), candidates.Count);
            var picked = PickEntries(candidates, common);

            var entries = new ItemEntry[common];
            picked.CopyTo(entries, 0);
            return entries;
        }

        private ItemEntry[] PickEntries(List<ItemEntry> items, int attempts)
        {
            float maxFreq = 0f;
            int index = 0;
            ItemEntry[] result = new ItemEntry[attempts];

            for (int i = 0, j = items.Count; i < j; i++)
            {
                // Total weight of the candidates; Chances of 1, 1 and 2 sum to 4.
                maxFreq += items[i].Chance;
            }

            if (items.Count > 0)
            {
                while (attempts > 0)
                {
                    // The roll lands in the running interval of one entry; with weights 1, 1 and
                    // 2, a roll of 2.5 picks the third. The total is not reduced after a removal,
                    // so a roll beyond the remaining weights matches nothing and the loop rolls
                    // again.
                    float rnd = Random.Range(0f, maxFreq);
                    float currentFreq = 0f;

                    for (int i = 0, j = items.Count; i < j; i++)
                    {
                        if (rnd >= currentFreq && rnd < currentFreq + items[i].Chance)
                        {
                            result[index] = items[i];
                            items.RemoveAt(i);

                            attempts--;
                            index++;

                            break;
                        }
                        currentFreq += items[i].Chance;
                    }
                }
            }
            return result;
        }
    }
}
