/*
 * A serializable weapon record with an id, an icon, a melee or range type, range, rarity,
 * durability and a damage interval, plus a Clone that copies it.
 */
using System;

namespace Survival.Weapon.Models
{
    [Serializable]
    public class WeaponModel
    {
        public string Uid, Icon;
        public enum EType { Melee, Range }
        public EType Type;
        public float Range;
        public int Rare;
        public float Durability;
        public float MinDamage, MaxDamage;

        public WeaponModel Clone()
        {
            // Clone copies every field into a new instance, so changing the copy's numbers leaves
            // the original untouched.
            return new WeaponModel
            {
                Uid = Uid,
                Icon = Icon,
                Range = Range,
                Type = Type,
                Rare = Rare,
                Durability = Durability,
                MinDamage = MinDamage,
                MaxDamage = MaxDamage
            };
        }
    }
}
