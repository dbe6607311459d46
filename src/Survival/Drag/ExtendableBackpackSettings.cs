/*
 * Holds the upgrade tables for storages as a ScriptableObject asset. Each model is looked up by
 * its Uid and lists levels, each with a size and a cost. Next picks the first level whose Size is
 * greater than the current size, so levels should be in ascending Size order. MaxSize returns the
 * Size of the last level.
 */
using UnityEngine;
using System;
using System.Linq;
using Things;
using Things.Enums;

namespace Survival.Drag
{
    [CreateAssetMenu(menuName = "Backpack/BackpackSettings", fileName = "BackpackSettings")]
    public partial class ExtendableBackpackSettings: ScriptableObject
    {
        [Serializable]
        public class Level
        {
            public int Size;
            public int Cost;
        }

        [Serializable]
        public class StorageModel
        {
            public string Uid;
            public Level[] Levels;
        }

        [SerializeField] private StorageModel[] _models;
       
        /// <summary>
        /// Example: with level sizes 10, 15 and 20, a size of 15 gives nextSize 20, and a size of
        /// 20 finds no larger level and throws. First also throws when no model has the uid.
        /// </summary>
        public void Next(string uid, int size, out int nextSize, out int nextCost)
        {
            var storage = this._models.First(sm => sm.Uid == uid);
            int index = -1;
            for (int i = 0; i < storage.Levels.Length; ++i)
            {
                if (storage.Levels[i].Size > size)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
                throw new Exception("Не найдена стоимость по текущему количеству ячеек");

            nextSize = storage.Levels[index].Size;
            nextCost = storage.Levels[index].Cost;
        }

        public int MaxSize(string uid)
        {
            var storage = this._models.First(sm => sm.Uid == uid);
            return storage.Levels.Last().Size;
        }


    }
}
