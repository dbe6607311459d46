/*
 * Converts live quest progress into compact serializable structs with one-letter fields, so a
 * whole list of QuestEntry objects can be stored as a single object. QuestsJson wraps an array of
 * JsonQuestEntry, and each of those holds its conditions as ItemEntry values. The QuestEntry and
 * ConditionEntry constructors that take these structs reverse the mapping when loading.
 */
using Quests;
using Quests.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Quests
{
    [Serializable]
    public class QuestsJson
    {
        public JsonQuestEntry[] Quests;

        public QuestsJson(List<QuestEntry> entries)
        {
            Quests = entries.Select(entry => new JsonQuestEntry(entry)).ToArray();
        }
    }

    [Serializable]
    public struct JsonQuestEntry
    {
        public string U;
        public long T;
        public ItemEntry[] I;
        public QuestState S;

        public JsonQuestEntry(QuestEntry entry)
        {
            U = entry.Uid;
            T = entry.Timestart;
            S = entry.State;
            // The array is sized to the condition count and filled in list order, so saved items
            // keep the order of the live condition list.
            I = new ItemEntry[entry.Conditions.Count];
            int i = 0;
            foreach (var condition in entry.Conditions){
                I[i++] = new ItemEntry(condition);
            }
        }
    }

    [Serializable]
    public struct ItemEntry
    {
        public string K;
        public double V;
        public bool A;// IsAnalized

        public ItemEntry(ConditionEntry entry)
        {
            K = entry.Key;
            V = entry.Value;
            A = entry.IsAnalized;
        }
    }

}
