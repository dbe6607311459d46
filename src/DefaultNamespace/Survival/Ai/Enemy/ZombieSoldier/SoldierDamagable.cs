/*
 * Creates the soldier's red map marker once, with an id built from the model Uid plus the instance
 * id, and publishes it through _listenMarker; later calls do nothing while it exists.
 */
using Markers.Models;
using Survival.Ai.Enemy;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSoldier
{
	public class SoldierDamagable : BaseDamageableView
	{
		public SoldierDamagable()
		{
		}

		public override void CreateEnemyMarker(bool pulse)
		{
			if (_markerForEnemy == null)
			{
				_markerForEnemy = new Marker($"{_model.Uid}{gameObject.GetInstanceID()}", _model.Icon, transform.position, 5,
					new Color(0.83137256f, 0.09411765f, 0.09411765f), new Color(0.83137256f, 0.09411765f, 0.09411765f), false, true, false, null);
				_listenMarker.Fire(_markerForEnemy);
			}
		}
	}
}
