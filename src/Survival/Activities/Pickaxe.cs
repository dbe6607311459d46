/*
 * Mines resources with the selected pickaxe. IsActual caches the selected pickaxe cell, draws the
 * arms and reads reach and damage from ArmsData under the thing's uid. Act plays the swing with
 * Hit as the callback. Hit casts a ray from the screen centre up to that reach. A collider tagged
 * Resources goes to ResourcesManager.Take with its ResourcesId component, and an Enemy tag is only
 * logged.
 */
using UnityEngine;
using Survival.Models;
using Survival.Ux;
using Survival.Weapon.Models;
using Survival.Windows;

namespace Survival.Activities
{
	public partial class Pickaxe : IActivity
	{
		private Containers.Models.Cell _selected;

		private readonly Containers.Controllers.StackContainer _container;
		private readonly ArmsData _armsData;

		private readonly Arms             _arms;
		private readonly ResourcesManager _resourcesManager;

		private float _distance;
		private int   _damage;

		public Pickaxe(Containers.Controllers.StackContainer container, Arms arms, ArmsData armsData, ResourcesManager resourcesManager)
		{
			_container = container;
			_arms = arms;
			_armsData = armsData;
			_resourcesManager = resourcesManager;
		}

		public string Icon { get { return "function_icon_04"; } }

		public int Priority
		{
			get { return 200; }
		}

		public bool IsActual(ScreenState state)
		{
			if (state != ScreenState.Default)
			{
				if (_selected == null)
				{
					return false;
				}
				// Leaving the Default screen drops the cached selection, so Hit cannot reuse it.
				_selected = null;
				return false;
			}
			_selected = _container.Selected();

			var isPickaxe = _selected != null && _selected.Thing != null && _selected.Thing.Use == Things.Enums.ThingUse.Pickaxe;
			if (isPickaxe)
			{
				_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
				// Reach and damage come from ArmsData, keyed by the uid's string form.
				_distance = _armsData.Get(_selected.Thing.Uid.ToString()).Distance;
				_damage = _armsData.Get(_selected.Thing.Uid.ToString()).Damage;
			}
			return isPickaxe;
		}

		public void Act()
		{
			// Uses the selection cached by the last IsActual.
			_arms.Use(_selected.Thing.Use, Hit);
		}

		public bool Check()
		{
			return false;
		}

		public void Hit()
		{
			// The ray starts at the centre of the screen, where the crosshair points.
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, _distance))
			{
				var collider = hit.collider;
				if (collider == null)
				{
					return;
				}
				// Only the collider of the first hit is checked. Any other tag does nothing.
				if (collider.CompareTag("Resources"))
				{
					_resourcesManager.Take(collider.GetComponent<ResourcesId>(), _selected.Thing.Use);
				}
				else if (collider.CompareTag("Enemy"))
				{
					Debug.Log("Damege " + _damage + " " + collider.name);
				}
			}
		}
	}
}
