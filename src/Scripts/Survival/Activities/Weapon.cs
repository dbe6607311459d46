using Survival.Models;
using Survival.Weapon.Models;

namespace Survival.Activities
{
	public partial class Weapon : AudioActivity
	{
		protected Weapon(ArmsData armsData, Other.AudioPlayer audioPlayer) : base(armsData, audioPlayer) { }

		protected Survival.Weapon.Models.WeaponModel GetWeapon(string uid)
		{
			var weapon = _weaponsDB.Get(uid).Clone();
			return weapon;
		}
	}
}
