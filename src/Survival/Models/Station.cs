/*
 * Serializable station record: its uid, kind, construction, long-valued entries, recipe slots and
 * container settings.
 */
using Things.Models;
using UnityEngine;

namespace Survival.Models
{
    [System.Serializable]
    public class Station
    {
        public string Uid;
        public string Kind;
        public ConstructionUid Construction;
        public LongEntry[] Entries;
        private const int _size = 2;
        /// <summary>
        /// Starts with two empty recipe slots.
        /// </summary>
        public StationRecipe[] Recipes = new StationRecipe[_size];
        public Containers.Models.Storage.Settings[] Containers;
    }
}
