/*
 * Asset listing every item and recipe, with lookups by type or by uid string. After Unity
 * deserializes it, OnAfterDeserialize builds the All dictionary and links each recipe's result and
 * ingredients to their items. Clear empties both lists but leaves All as it was last built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Survival.Models;
using UnityEngine;

namespace Things.Models
{
    [CreateAssetMenu (menuName = "Survival/Items", fileName = "Items")]
    public partial class Items : DownloadableScriptableObject, ISerializationCallbackReceiver
    {
        public List<Item> List = new List<Item>();
        public List<Recipe> Recipes = new List<Recipe>();
        /// <summary>
        /// Filled only in OnAfterDeserialize and keyed by the item's uid string. When two items
        /// share a key, the later one replaces the earlier one.
        /// </summary>
        public Dictionary<string, Item> All;

        public Item Get(ThingType uid)
        {
            try
            {
                if (uid == Item.None)
                    return null;

                // Throws unless exactly one item has this type. The failure is logged and then
                // rethrown.
                return List.Single(x => x.Uid.Equals(uid));
            }
            catch (Exception)
            {
                D.Error("[ItemDB] Can't find:" , uid);
                throw;
            }
        }
        
        public override void Clear()
        {
            List.Clear();
            Recipes.Clear();
        }

        public Item Get(string uid)
        {
            // Unlike the typed lookup, an unknown uid does not throw. It falls back to the item
            // with uid Trash, or to null if there is none.
            var item = List.SingleOrDefault(x => x.Uid.Is(uid));
            if (item != null)
                return item;
            
            Debug.Log($"[ItemDB] Can't find: {uid}");
            return List.SingleOrDefault(f => f.Uid.Is("Trash"));
        }

        public Recipe[] GetRecipesFor(ThingType uid)
        {
            var list = new List<Recipe>();
            // Returns an empty array for Item.None. Otherwise it returns every recipe that
            // contains the type.
            if (uid == Item.None)
                return list.ToArray();

            list.AddRange(Recipes.Where(t => t.Contains(uid)));
            return list.ToArray();
        }

        public Recipe GetRecipe(string uid)
        {
            try
            {
                return Recipes.Single(f => f.Uid == uid);
            }
            catch (Exception)
            {
                // Any failure here, including duplicate uids, surfaces as a NullReferenceException
                // that names the recipe.
                throw new NullReferenceException($"Can't find recipe: {uid}");
            }
        }

        public void OnBeforeSerialize ()
        {
            
        }

        public void OnAfterDeserialize ()
        {
            All = new Dictionary<string, Item>();
            foreach (var item in List)
                All[item.Uid.Uid] = item;

            foreach (var recepte in Recipes)
            {
                // Uses the typed Get, so a recipe whose result is missing throws during
                // deserialization.
                recepte.Result.Item = Get(recepte.Result.Thing);
                foreach (var ingredient in recepte.Ingredients)
                {
                    // Ingredients with an empty uid are skipped rather than looked up.
                    if (string.IsNullOrEmpty(ingredient.Thing.Uid)) continue;
                    ingredient.Item = Get(ingredient.Thing);
                }
            }
        }
    }
}
