/*
 * Serializable crafting recipe: a result, the ingredients and tools it needs, and level, order and
 * visibility data.
 */
using System;
using System.Linq;
using Things.Enums;
using UnityEngine;

namespace Things.Models
{
    [Serializable]
    public class Recipe
    {
        public string Uid;
        public Ingredient Result;
        public Ingredient[] Ingredients;
        public ThingType[] Tools;
        public int Level;
        public int Order;
        public bool IsVisible;

        /// <summary>
        /// Kind and Icon read Result.Item, which is not serialized, so they throw while it is null.
        /// </summary>
        public ThingClass Kind => Result.Item.Kind;

        public string Icon => Result.Item.Icon;

        public bool Contains(ThingType thing) => Ingredients.Any(i => i.Thing == thing);
    }
}
