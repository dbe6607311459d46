/*
 * Builds vehicles, tracks them by uid and routes vehicle signals to them. The constructor creates
 * a "Vehicles" parent object and subscribes at once to the destroy, per-vehicle pause, management
 * and game pause signals. CreateRaft instantiates a model and builds a waypoint path from the
 * model data, then wraps both in an injected VehicleManager and registers it. Each signal handler
 * looks up the uid and returns without effect for unknown names.
 */
using System.Collections.Generic;
using Construct.Model;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Survival.Ai.Vehicles
{
	public partial class VehiclesSpawingManager
	{
		private readonly DiContainer _di;
		private readonly VehicleDestroy _vehicleDestroy;
		private readonly VehiclePause _vehiclePause;
		private readonly VehicleManagement _vehicleManagement;
		private readonly Installers.Pause _pause;
		private readonly Builder _builder;
		private readonly ModelVehicles _modelVehicles;
		private readonly Transform _parent;
		
		/// <summary>
		/// Keyed by vehicle uid, so at most one tracked vehicle exists per uid; every signal
		/// handler reads from it.
		/// </summary>
		private Dictionary<string, VehicleManager> _vehicles;

		public VehiclesSpawingManager(DiContainer di, ModelVehicles modelVehicles,
			VehicleDestroy vehicleDestroy, VehiclePause vehiclePause, VehicleManagement vehicleManagement, Installers.Pause pause, Builder builder)
		{
			_di = di;
			_modelVehicles = modelVehicles;
			_vehicleDestroy = vehicleDestroy;
			_vehiclePause = vehiclePause;
			_vehicleManagement = vehicleManagement;
			_pause = pause;
			_builder = builder;
			_vehicles = new Dictionary<string, VehicleManager>();

			
			_parent = new GameObject("Vehicles").transform;

			_pause = pause;
			
			Listen();
		}

		private void Listen()
		{
			_vehicleDestroy.Listen(OnDestroy);
			_vehiclePause.Listen(OnPause);
			_vehicleManagement.Listen(OnManagement);
			_pause.Listen(OnGamePause);
		}

		public VehicleManager CreateRaft(string id)
		{
			var vehicleManager = CreateVehicle(id);
			
			// When the id is already registered, a new vehicle is still built and returned, but
			// signals keep going to the earlier entry.
			if(!_vehicles.ContainsKey(id))
				_vehicles.Add(id, vehicleManager);
			
			return vehicleManager;
		}

		public bool IsVehicleAlreadyInGame(string idVehicle)
		{
			return _vehicles.ContainsKey(idVehicle);
		}
		
		private VehicleManager CreateVehicle(string uid)
		{
			var model = _di.InstantiatePrefab(_modelVehicles.GetModel(uid));
			model.SetActive(true);
			model.transform.SetParent(_parent);
			model.tag = "Vehicle";
			model.layer = 17;
			// The waypoint positions are world positions read from a temporary copy of the
			// waypoint prefab.
			var path = CreateWayPointsFromPrefabChildren(_modelVehicles.GetWaypoints(uid));
			var speed = _modelVehicles.GetSpeed(uid);

			// For "BigRaft", every waypoint is shifted along negative x by the builder's
			// recommended distance minus 6. For example, a recommended distance of 20 moves each
			// point 14 units toward negative x.
			if (uid == "BigRaft")
			{
				for (int i = 0; i < path._points.Count; i++)
				{
					path._points[i] -= new Vector3(_builder.GetRecommenedDistance() - 6, 0, 0);
				}
			}

			var vehicleManager = new VehicleManager();
			
			vehicleManager.Initialiaze(uid, model, path, speed);
			
			// Injection runs after Initialiaze and fills the manager's VehicleArrivedToPoint
			// field.
			_di.Inject(vehicleManager);
			
			return vehicleManager;
		}

		private Path CreateWayPointsFromPrefabChildren(GameObject path)
		{
			var newPath = _di.InstantiatePrefab(path);

			Path wayPoints = new Path();

			wayPoints._points = new List<Vector3>();
			
			for (var i = 0; i < newPath.transform.childCount; i++)
			{ 
				var child = newPath.transform.GetChild(i);
				wayPoints._points.Add(child.transform.position);
			}

			// Children are read in hierarchy order, which becomes the path order, and then the
			// temporary copy is destroyed.
			Object.Destroy(newPath);

			return wayPoints;
		}

		private void OnDestroy(string vehName)
		{
			if (!_vehicles.TryGetValue(vehName, out var vehicle))
				return;

			vehicle.DestroyManager();
			
			_vehicles.Remove(vehName);
		}
		
		private void OnPause(string vehName, float time)
		{
			if (!_vehicles.TryGetValue(vehName, out var vehicle))
				return;

			vehicle.OnVehiclePause(time);
		}

		private void OnManagement(string vehName, VehicleChanges values)
		{
			if (!_vehicles.TryGetValue(vehName, out var vehicle))
				return;

			// Changes apply in a fixed order: first all passengers are cleared, then the speed
			// changes, then one named passenger is removed. A SpeedChange of 0 means no change, so
			// this signal cannot set the speed to zero.
			if (values.RemoveAllPassangers)
				vehicle.RemoveAllPassengers();
			
			if(values.SpeedChange != 0)
				vehicle.ChangeSpeed(values.SpeedChange);

			if (values.PassangerForRemove != null)
			{
				vehicle.RemovePassanger(values.PassangerForRemove);
			}
		}

		private void OnGamePause(bool isPause)
		{
			// A game pause calls the untimed pause on every tracked vehicle, and unpausing resumes
			// each one.
			foreach (var pair in _vehicles)
			{
				var vehicle = pair.Value;
				if (isPause)
				{
					vehicle.OnVehiclePause();
				}
				else
				{
					vehicle.OnVehicleResume();
				}
			}
		}
		
		public partial class VehicleChanges
		{
			/// <summary>
			/// The values 0, false and null make a field a no-op in OnManagement; each constructor
			/// sets the fields it does not take to those values.
			/// </summary>
			public float SpeedChange;
			public bool RemoveAllPassangers;
			public GameObject PassangerForRemove;

			public VehicleChanges(GameObject passanger)
			{
				SpeedChange = 0;
				RemoveAllPassangers = false;
				PassangerForRemove = passanger;
			}

			public VehicleChanges(float speedChange, GameObject passanger)
			{
				SpeedChange = speedChange;
				RemoveAllPassangers = false;
				PassangerForRemove = passanger;
			}
			
			public VehicleChanges(float speedChange)
			{
				SpeedChange = speedChange;
				RemoveAllPassangers = false;
				PassangerForRemove = null;
			}
			
			public VehicleChanges(float speedChange, bool removeAllPassangers)
			{
				SpeedChange = speedChange;
				RemoveAllPassangers = removeAllPassangers;
				PassangerForRemove = null;
			}
			
			public VehicleChanges(bool removeAllPassangers)
			{
				SpeedChange = 0;
				RemoveAllPassangers = removeAllPassangers;
				PassangerForRemove = null;
			}

		}
	}
}
