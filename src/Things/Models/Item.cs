/*
 * Serializable description of one kind of item, with nested data for what consuming it and
 * building with it give. Is compares kinds through ThingType's ==, which compares uids.
 */
using System;
using Things.Enums;
using UnityEngine;

namespace Things.Models
{
    [Serializable]
    public class Item
    {
        public static readonly ThingType None = new ThingType("None");

        public ThingType Uid;
        public ThingClass Kind;
        public ThingUse Use;
        public string Icon;
        /// <summary>
        /// A StackSize of 1 (the default here) makes Stackable false; 2 or more makes it true.
        /// </summary>
        public int StackSize = 1;
        public int Durability;
        public int Rare;
        public bool Special;
        public bool IsDesctructable;
        public Consume OnConsume;
        public Build OnBuild;

        public bool Stackable => StackSize > 1;

        public bool Is(ThingType thing) => Uid == thing;

        [Serializable]
        public class Consume
        {
            public int Health;
            public int Thirst;
            public int Hunger;
            public bool Remove;
            public string Replacement;
        }

        [Serializable]
        public class Build
        {
            public string Element;
        }
    }
}
