/*
 * Serializable data for a drop container, holding an id, availability, a name and an opened and a
 * closed form. The opened form rolls its loot: GetEntries splits the entries into common and
 * special lists, draws a random count for each within its inclusive min–max, and picks that many
 * by weighted chance without repeats. An entry with Uid "Trash" uses up a draw but adds nothing.
 * The closed form lists named ingredients with counts.
 */
using System;
using System.Collections.Generic;

namespace Survival.Models
{
  [Serializable]
  public class DropContainerModel
  {
    public string Uid;
    public bool IsAvailable;
    public string Name;
    public ContainerOpened OpenedContainer;
    public ContainerClosed ClosedContainer;

    [Serializable]
    public class ContainerOpened
    {
      public string     Icon;
      public int        MinCommon     = 1;
      public int        MaxCommon     = 1;
      public int        MinSpecial;
      public int        MaxSpecial;
      public List<ItemEntry>     Items;

      public List<ItemEntry> GetEntries()
      {
        List<ItemEntry> normal = new List<ItemEntry>(),
          special = new List<ItemEntry>();
        foreach (ItemEntry item in Items)
        {
          if (item.Special)
            special.Add(item);
          else
            normal.Add(item);
        }

        // The int overload of Random.Range excludes the max, so +1 makes both ends inclusive; with
        // MinCommon 1 and MaxCommon 3 the count is 1, 2 or 3.
        int countCommon = UnityEngine.Random.Range(MinCommon, MaxCommon+1),
          countSpecial = UnityEngine.Random.Range(MinSpecial, MaxSpecial+1);

        ItemEntry[]
          setCommon = PickEntries(normal, countCommon),
          setSpecial = PickEntries(special, countSpecial);

        List<ItemEntry> final = new List<ItemEntry>();
        final.AddRange(setCommon);
        final.AddRange(setSpecial);
        return final;
      }

      /// <summary>
      /// Weighted pick: draws a value in [0, totalChance) and walks the cumulative ranges. With A=1
      /// and B=3 the total is 4, and a draw of 2.5 misses [0,1) and lands in B's [1,4). Each pick
      /// is removed from the local list, so it cannot repeat and Items itself stays unchanged.
      /// </summary>
      ItemEntry[] PickEntries(List<ItemEntry> items, int attempts)
      {
        float totalChance = 0;
        int position = 0;
        ItemEntry[] picked = new ItemEntry[attempts];
        for (int i = 0, length = items.Count; i < length; i++)
          totalChance += items[i].Chance;

        if (items.Count > 0)
        while (attempts > 0 && items.Count > 0)
        {
          float valueGet = UnityEngine.Random.Range(0.0f, totalChance);
          float minRange = 0;
          for (int i = 0, length = items.Count; i < length; i++)
          {
            if (valueGet >= minRange && valueGet < minRange + items[i].Chance)
            {
              // skip Trash (no spawn for this item)
              if (items[i].Uid == "Trash")
              {
                // Trash is left in the list, so it can be drawn again, and it produces no entry.
                attempts--;
                break;
              }
              picked[position] = items[i];
              items.RemoveAt(i);
              attempts--;
              position++;
              break;
            }
            minRange += items[i].Chance;
          }
        }
        // Trims the slots left empty by Trash draws, so the result can be shorter than attempts.
        Array.Resize(ref picked, position);
        return picked;
      }
    }

    [Serializable]
    public class ContainerClosed
    {
      public string     Uid;
      public bool       IsAvailable;
      public List<Ingredient>    Items;

      [Serializable]
      public class Ingredient
      {
        public string Name;
        public int Count;
      }
    }
  }
}
