/*
 * Asset that holds the vehicle table and looks up an entry's prefab, waypoint path object or start
 * speed by Uid. Each lookup uses SingleOrDefault, so an unknown uid yields null or 0, while two
 * entries sharing a Uid make the lookup throw.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Survival.Ai.Vehicles
{
	[CreateAssetMenu(menuName = "Enemy/Vehicle", fileName = "Vehicles")]
	public partial class ModelVehicles : ScriptableObject
	{
		[SerializeField] private ModelVehicles.Vehicle[] _vehicles;

		public ModelVehicles.Vehicle[] GetAll()
		{
			return this._vehicles;
		}

		public GameObject GetModel(string uid)
		{
			return this._vehicles.SingleOrDefault((ModelVehicles.Vehicle f) => f.Uid == uid)?.Prefab;
		}

		public GameObject GetWaypoints(string uid)
		{
			ModelVehicles.Vehicle vehicle = this._vehicles.SingleOrDefault((ModelVehicles.Vehicle f) => f.Uid == uid);
			if (vehicle == null)
			{
				return null;
			}
			return vehicle.Path;
		}

		public float GetSpeed(string uid)
		{
			ModelVehicles.Vehicle vehicle = this._vehicles.SingleOrDefault((ModelVehicles.Vehicle f) => f.Uid == uid);
			if (vehicle == null)
			{
				return 0f;
			}
			return vehicle.StartSpeed;
		}

		[Serializable]
		public partial class Vehicle
		{
			/// <summary>
			/// Matched exactly, with case, by every lookup.
			/// </summary>
			public string Uid;
			public GameObject Prefab;
			public GameObject Path;
			public float StartSpeed;
		}
	}
}
