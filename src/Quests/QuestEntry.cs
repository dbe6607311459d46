/*
 * Runtime state of a started quest: its uid, start time in ticks, lifecycle state and one progress
 * baseline per condition. It is built fresh from a Quest definition, from a saved JsonQuestEntry,
 * or from explicit parts, and converted back for saving with ToJsonStruct.
 */
using Assets.Scripts.Quests;
using Quests.Enums;
using Statistics.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    [Serializable]
    public class QuestEntry
    {
        public string Uid;
        public long Timestart;
        public QuestState State;
        public List<ConditionEntry> Conditions;

        public QuestEntry(Quest q)
        {
            Uid = q.Uid;
            // Local time expressed in 100-nanosecond ticks.
            Timestart = DateTime.Now.Ticks;

            Conditions = new List<ConditionEntry>();
            State = QuestState.Awake;

            // One entry per definition condition, in definition order. QuestManager.Awake relies
            // on these matching indices when it fills in the baselines.
            foreach (var queststep in q.Conditions) {
                Conditions.Add(new ConditionEntry(queststep));
            }
        }

        public QuestEntry(JsonQuestEntry q)
        {
            Uid = q.U;
            Timestart = q.T;
            State = q.S;

            Conditions = new List<ConditionEntry>();
            foreach (var queststep in q.I) {
                Conditions.Add(new ConditionEntry(queststep));
            }
        }

        public QuestEntry(string uid, long timestart, QuestState state, List<ConditionEntry> conditions)
        {
            Uid = uid;
            Timestart = timestart;
            State = state;
            // The list is stored as given, not copied.
            Conditions = conditions;
        }

        public JsonQuestEntry ToJsonStruct()
        {
            return new JsonQuestEntry(this);
        }
    }

    [Serializable]
    public class ConditionEntry
    {
        public string Key;
        public double Value;
        public bool IsAnalized;

        public ConditionEntry(string key)
        {
            Key = key;
            Value = 0;
        }
        
        /// <summary>
        /// Value stays 0 and IsAnalized stays false here. QuestManager.Awake sets the statistic
        /// baseline afterwards.
        /// </summary>
        public ConditionEntry(QuestConditionEntry entry)
        {
            Key = entry.Key;
        }

        public ConditionEntry(ItemEntry entry)
        {
            Key = entry.K;
            Value = entry.V;
            IsAnalized = entry.A;
        }
    }
}
