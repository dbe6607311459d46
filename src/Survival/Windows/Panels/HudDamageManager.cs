/*
 * Forwards damage signals to the damage view: plain damage shows its amount, and zone damage also
 * passes a world position. Listen and Unlisten are guarded by _listen, so repeated calls neither
 * double-subscribe nor fail. The damage name string is ignored; only amount and position reach the
 * view.
 */
using Acme.Gui.Interfaces;
using Survival.Signals;
using Survival.Views.Panels;
using UnityEngine;

namespace Survival.Windows.Panels
{
	public partial class HudDamageManager : IHud, IPanel
	{
		private readonly UIHudDamagePanel _view;
		private readonly Damage _onDamage;
		private readonly DamageWithPosition _onZoneDamage;
		private bool _listen;

		public string Uid
		{
			get { return "Damage"; }
		}

		public HudDamageManager(UIHudDamagePanel view, Damage onDamage, DamageWithPosition onZoneDamage)
		{
			_view = view;
			_onDamage = onDamage;
			_onZoneDamage = onZoneDamage;
		}

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
		}

		public void Detach()
		{
			_view.Detach();
		}

		public void Listen()
		{
			if (_listen)
			{
				return;
			}

			_onDamage.Listen(OnDamage);
			_onZoneDamage.Listen(OnDamageZone);

			_listen = true;
		}

		public void Unlisten()
		{
			if (!_listen)
			{
				return;
			}

			_onDamage.Unlisten(OnDamage);
			_onZoneDamage.Unlisten(OnDamageZone);

			_listen = false;
		}

		private void OnDamage(string damage, int amount)
		{
			_view.OnDamage(amount);
		}

		private void OnDamageZone(string damage, int amount, Vector3 position)
		{
			_view.OnDamageZone(amount, position);
		}
	}
}
