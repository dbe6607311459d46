/*
 * Asset listing every quest, with lookup by uid, a copy of the whole list, and a Clear override
 * that empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using Survival.Models;
using UnityEngine;

namespace Quests
{
    [CreateAssetMenu(menuName = "Quests/QuestsDatabase", fileName = "QuestsDatabase")]
    public partial class QuestsDatabase : DownloadableScriptableObject
    {
        [SerializeField] private List<Quest> _quests = new List<Quest>();

        public Quest[] GetAll()
        {
            return _quests.ToArray();
        }

        public override void Clear()
        {
            _quests.Clear();
        }

        public Quest Get(string uid)
        {
            // Returns null when no quest has the uid, and throws if several quests do.
            return _quests.SingleOrDefault(f=>f.Uid == uid);
        }
    }}
