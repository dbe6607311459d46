/*
 * Holds a serialized list of weapon models that can be looked up by uid and cleared through the
 * downloadable asset base.
 */
using UnityEngine;
using Survival.Models;
using System.Linq;

namespace Survival.Weapon.Models
{
    [CreateAssetMenu(menuName = "Weapon/WeaponFromSheet", fileName = "WeaponModels")]
    public partial class WeaponModels : DownloadableScriptableObject
    {
        [SerializeField] private System.Collections.Generic.List<WeaponModel> _weapons = new System.Collections.Generic.List<WeaponModel>();

        public WeaponModel Get(string uid)
        {
            // First throws InvalidOperationException when no model has the uid, and returns the
            // earliest match if several share it.
            return _weapons.First(w => w.Uid == uid);
        }

        public override void Clear()
        {
            _weapons.Clear();
        }
    }
}
