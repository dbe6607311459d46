using System;

namespace Survival.Models
{
    /// <summary>The uid of a construction, as data names it.</summary>
    [Serializable]
    public class ConstructionUid
    {
        /// <summary>
        /// A public field, so Unity's serializers read and write it by name.
        /// </summary>
        public string Uid;
    }
}
