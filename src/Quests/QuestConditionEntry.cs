/*
 * One requirement of a quest: a statistic or inventory key, a target value and display flags.
 */
using Quests.Enums;
using System;

namespace Quests
{
    [Serializable]
    public class QuestConditionEntry
    {
        public string Key;
        public bool IsBaseStep;
        public bool InInventory;
		public bool Visible;
        public ValueKeyEnum ValueKey;
        public double Value;
    }
}
