/*
 * A base for weapon activities, with a constructor only subclasses can call. It holds the
 * selection, model, range, damage bounds and collider state that subclasses fill. GetWeapon reads
 * the injected weapon database and returns Clone of the entry for a uid.
 */
using Survival.Models;
using Survival.Weapon.Models;

namespace Survival.Activities
{
	public partial class Weapon : AudioActivity
	{
		/// <summary>
		/// Zenject fills this field after construction, so GetWeapon cannot be used from a
		/// constructor.
		/// </summary>
		[Zenject.Inject] private WeaponModels _weaponsDB;

		protected Containers.Controllers.StackContainer _container;
		protected Arms _arms;
		protected Setting.Models.GameSettings _settings;
		protected DamageSystem.DamageManager _damageManager;
		protected int _layerMask;

		protected Containers.Models.Cell _selected;
		protected WeaponModel _model;
		protected float _range;
		protected float _damageMin;
		protected float _damageMax;
		protected UnityEngine.Collider _coll;
		protected bool _isCheck;

		protected Weapon(ArmsData armsData, Other.AudioPlayer audioPlayer) : base(armsData, audioPlayer) { }

		protected Survival.Weapon.Models.WeaponModel GetWeapon(string uid)
		{
			return _weaponsDB.Get(uid).Clone();
		}
	}
}
