using System;

namespace Things.Models
{
    /// <summary>An amount of one kind of item: a recipe's part or result, a reward, a saved item.</summary>
    [Serializable]
    public class Ingredient
    {
        public ThingType Thing;
        public int Amount;
        public int Durability;

        [NonSerialized]
        public Item Item;
    }
}
