/*
 * Serializable crafting recipe that holds the ingredients consumed, the results produced and a
 * duration. It resolves item data and offers two checks of whether cells can supply the
 * ingredients.
 */
using System;
using System.Linq;
using Containers.Models;
using Things.Models;
using UnityEngine;

namespace Survival.Models
{
    [Serializable]
    public class StationRecipe
    {
        public Ingredient[] Consume;
        public Ingredient[] Result;
        public int Duration = 120;

        /// <summary>
        /// Resolves each ingredient's and each result's Item from the database by its Thing. Call
        /// it before code that needs the Item field.
        /// </summary>
        public void Inject(Things.Models.Items db)
        {
            foreach (var ing in Consume)
            {
                ing.Item = db.Get(ing.Thing);
            }

            foreach (var res in Result)
            {
                res.Item = db.Get(res.Thing);
            }

        }

        /// <summary>
        /// Checks presence only: each ingredient's uid must appear in some non-null cell, and
        /// amounts are ignored.
        /// </summary>
        public bool SimpleCanCreate(Cell[] cells)
        {
            foreach (var ingredient in Consume)
            {
                var hasIngredient = cells.Any(x => x?.Thing != null && x.Thing.Uid.Uid == ingredient.Thing.Uid);
                if (!hasIngredient)
                {
                    return false;
                }
            }

            return true;
        }

        public bool CanCreate(Cell[] cells)
        {
            // Totals quantities per uid across cells, so stacks split over several cells count
            // together. Example: wood 3 and wood 4 give 7, which satisfies a wood ingredient of
            // amount 5. A missing uid fails at once.
            var items = new System.Collections.Generic.Dictionary<string, int>();
            foreach (var slot in cells)
            {
                if (slot.Thing == null)
                {
                    continue;
                }
                
                var uid = slot.Thing.Uid.Uid;
                if (items.ContainsKey(uid))
                {
                    items[uid] += slot.Quantity;
                }
                else
                {
                    items.Add(uid, slot.Quantity);
                }
            }

            foreach (var ingredient in Consume)
            {
                var key = ingredient.Thing.Uid;
                if (items.ContainsKey(key))
                {
                    if (items[key] < ingredient.Amount)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
