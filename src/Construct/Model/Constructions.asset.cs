/*
 * ScriptableObject asset holding Construction entries that are looked up by Uid.
 */
using UnityEngine;
using System.Linq;

namespace Construct.Model
{
    [CreateAssetMenu(fileName = "Elements", menuName = "Survival/Elements Database")]
    public partial class Constructions : ScriptableObject
    {
        [SerializeField] private Construction[] _list;

        public Construction[] List => _list;

        /// <summary>
        /// SingleOrDefault gives null for no match and throws when two entries share a Uid;
        /// FindSafe reports that null as false.
        /// </summary>
        public Construction Find(string uid) => _list.SingleOrDefault(x => x.Uid == uid);

        public bool FindSafe(string uid, out Construction construction)
        {
            construction = _list.SingleOrDefault(x => x.Uid == uid);
            return construction != null;
        }
    }
}
