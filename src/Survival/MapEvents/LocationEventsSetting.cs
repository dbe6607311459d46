/*
 * A map-event settings asset. It finds event settings by Uid and draws random event times and item
 * amounts from two animation curves. Each draw seeds a new System.Random with the stored seed and
 * then advances the seed by one, so the results follow a fixed sequence from the serialized seed
 * value.
 */
using Survival.Map.Model;
using System;
using System.Linq;
using UnityEngine;

namespace Survival.MapEvents
{
    [CreateAssetMenu(menuName = "Map/LocationEventsSetting", fileName = "LocationEventsSetting")]
    public partial class LocationEventsSetting : ScriptableObject
    {
        [SerializeField] private int _seedValue;
        [SerializeField] private EventSetting[] _events;
        [SerializeField] private AnimationCurve _timeRandomSpawn;
        [SerializeField] private AnimationCurve _itemRandomSpawn;

        /// <summary>
        /// The setter stores 0 in place of int.MaxValue. For example, incrementing from
        /// int.MaxValue - 1 leaves 0.
        /// </summary>
        private int _seed
        {
            get => _seedValue;
            set => _seedValue = value != int.MaxValue ? value : 0;
        }

        public EventSetting Get(string uid)
        {
            // SingleOrDefault returns null when no event has the Uid and throws when several do.
            return _events.SingleOrDefault(f => f.Uid == uid);
        }

        public int GetRandomEventTime()
        {
            // The curve is sampled at a uniform value in [0, 1) and the result truncated, so a
            // curve value of 4.8 gives 4.
            var random = new System.Random(_seed++);
            return (int)_timeRandomSpawn.Evaluate((float)random.NextDouble());
        }
        
        public int GetRandomItemAmount()
        {
            var random = new System.Random(_seed++);
            return (int)_itemRandomSpawn.Evaluate((float)random.NextDouble());
        }
    }
}
