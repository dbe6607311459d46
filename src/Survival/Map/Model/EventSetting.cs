/*
 * Serializable settings of one map event: uid, minimum and maximum time, hunger and thirst values,
 * and the reward thing types.
 */
using System;
using System.Collections.Generic;
using Things.Models;

namespace Survival.Map.Model
{
    [Serializable]
    public class EventSetting
    {
        public string Uid;
        public int MinTime;
        public int MaxTime;
        public int Hunger;
        public int Thirst;
        public List<ThingType> Reward = new List<ThingType>();
    }
}
