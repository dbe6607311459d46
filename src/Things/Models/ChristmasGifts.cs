/*
 * Asset holding a list of gift item types, plus a lookup that finds an item by type in the linked
 * items asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Survival.Models;
using UnityEngine;

namespace Things.Models
{
    [CreateAssetMenu (menuName = "Survival/ChristmasGifts", fileName = "ChristmasGifts")]
    public partial class ChristmasGifts : ScriptableObject
    {
        [SerializeField] private Items _items;

        public List<ThingType> List = new List<ThingType>();

        public Item Get(ThingType uid)
        {
            try
            {
                // Item.None returns null without a lookup. Otherwise Single throws unless exactly
                // one item matches, and the error is logged before it is rethrown.
                if (uid == Item.None)
                    return null;

                return _items.List.Single(x => x.Uid.Equals(uid));
            }
            catch (Exception)
            {
                D.Error("[ItemDB] Can't find:" , uid);
                throw;
            }
        }
    }
}
