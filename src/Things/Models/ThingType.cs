/*
 * Identifies a kind of item by its uid string, with value equality. Two instances with the same
 * uid are equal under ==, Equals and GetHashCode, and null equals only null.
 */
using System;

namespace Things.Models
{
    /// <summary>The kind of an item, by its uid.</summary>
    [Serializable]
    public class ThingType
    {
        public string Uid;

        public ThingType()
        {
        }

        public ThingType(string uid)
        {
            Uid = uid;
        }

        public bool Is(string uid) => Uid == uid;

        public bool Is(ThingType other) => !(other is null) && Uid == other.Uid;

        /// <summary>
        /// Uses is null rather than ==, so this check does not call this operator again.
        /// </summary>
        public static bool operator ==(ThingType a, ThingType b) => a is null ? b is null : a.Is(b);

        public static bool operator !=(ThingType a, ThingType b) => !(a == b);

        public override bool Equals(object obj) => obj is ThingType other && Is(other);

        public override int GetHashCode() => Uid?.GetHashCode() ?? 0;

        public override string ToString() => Uid;
    }
}
