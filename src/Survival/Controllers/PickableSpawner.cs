/*
 * Spawns pickable items from a pool at random times and random horizontal positions, driven by
 * LateStep each frame. The constructor draws the first spawn time, links the pool back to this
 * spawner and subscribes to pause. Listen then wires the spawn callback, the test-spawn signal,
 * the pool's instantiate hook and the special add and remove signals. SpawnItem draws a
 * non-special item, places it through InstantiateItem, then CheckSpecialEvent may add the "Dublon"
 * item on its own timer. Pausing stores the remaining wait so the countdown resumes where it
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using DG.Tweening;
using Other;
using Spreadsheets.Stepables;
using Survival.Components;
using Survival.Models;
using Survival.Signals;
using Survival.Views.UIView;
using Survival.Windows;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Survival.Controllers
{
	public partial class PickableSpawner : ILateStepable
	{
		/// <summary>
		/// Seconds left until the next spawn, captured on pause and used to rebuild _next on
		/// resume.
		/// </summary>
		private float _timeDifference;
		private bool _isPause;
		
		[Serializable]
		public class Settings
		{
			/// <summary>
			/// Acceptance weight over the horizontal offset range -0.5..0.5, sampled by
			/// GetPosition.
			/// </summary>
			public AnimationCurve Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			public AnimationCurve SpecialCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			/// <summary>
			/// Scales the normalized offset into local X: with 100, an offset of 0.2 gives X = 20.
			/// </summary>
			public float Width = 100;

			[Header("Spawn time")]
			public float Min = 4;
			public float Max = 10;
				
			/// <summary>
			/// Returns an absolute time: at Time.time 50 with the default 4..10 range the result
			/// lies between 54 and 60.
			/// </summary>
			public float Next()
			{
				return Time.time + Random.Range(Min, Max);
			}
		}
		
		/// <summary>
		/// Absolute Time.time after which LateStep spawns the next regular item.
		/// </summary>
		private float _next;
		private readonly Settings _settings;
		private readonly ItemGenerator _generator;
		private readonly PoolManager _pool;
		private Action<GameObject> _onSpawn;
		private readonly Installers.Pause _onPause;
		private readonly UIHudControlsPanel _controlsPanel;
		private readonly TestSpawnPickable _spawnPickable;
		private readonly AddSpecialItem _addSpecial;
		private readonly RemoveSpecialItem _removeSpecial;
		private readonly PaidAdvertise _advertise;
		private readonly Statistics.StatisticsManager _statisticsManager;
		private readonly DiContainer _di;
		/// <summary>
		/// Special uids currently in the world; an entry leaves only through the instance's destroy
		/// callback, which lets that item spawn again.
		/// </summary>
		private List<string> _spawnedSpecialItems = new List<string>();
		/// <summary>
		/// Uids added and removed by the special-item signals; adding a uid that is already present
		/// does nothing.
		/// </summary>
		private List<string> _specialItems = new List<string>();
		/// <summary>
		/// Earliest Time.time at which each special uid may spawn.
		/// </summary>
		private Dictionary<string, float> _specialSpawnTime = new Dictionary<string, float>();

		public PickableSpawner(
			Settings settings,
			ItemGenerator generator,
			PoolManager pool,
			Installers.Pause onPause,
			UIHudControlsPanel controlsPanel,
			TestSpawnPickable spawnPickable,
			AddSpecialItem getSpecial,
			RemoveSpecialItem useSpecial,
			PaidAdvertise advertise,
			DiContainer di, Statistics.StatisticsManager statisticsManager)
		{
			_onPause = onPause;
			_controlsPanel = controlsPanel;
			_spawnPickable = spawnPickable;
			_addSpecial = getSpecial;
			_removeSpecial = useSpecial;
			_advertise = advertise;
			_statisticsManager = statisticsManager;
			_settings = settings;
			_generator = generator;
			_pool = pool;
			_di = di;
			_pool.Spawner = this;
			_next = _settings.Next();
			_generator.Initialize();
			
			_onPause.Listen(OnPause);
			
			// The first "Dublon" cannot appear before Time.time passes 180.
			_specialSpawnTime.Add("Dublon", 180);
		}

		public string[] SpecialItems
		{
			get
			{
				// Returns a copy, so callers cannot change the internal list.
				return _specialItems.ToArray();
			}
		}

		/// <summary>
		/// Holds a single spawn callback, so a second call replaces the first; Unlisten undoes
		/// every subscription made here.
		/// </summary>
		public void Listen(Action<GameObject> onSpawn)
		{
			_onSpawn = onSpawn;
			_spawnPickable.Listen(OnTestSpawn);
			_pool.Listen(OnInstantiate);
			_addSpecial.Listen(OnGetSpecial);
			_removeSpecial.Listen(OnUseSpecial);
		}

		private void OnUseSpecial(string uid)
		{
			_specialItems.Remove(uid);
		}

		private void OnGetSpecial(string uid)
		{
			if (!_specialItems.Contains(uid)) _specialItems.Add(uid);
		}

		private void OnTestSpawn(string uid)
		{
			InstantiateItem(_generator.Get(uid));
		}
		
		public void Unlisten()
		{
			_onSpawn = null;
			_pool.Unlisten();
			_spawnPickable.Unlisten(OnTestSpawn);
			_addSpecial.Unlisten(OnGetSpecial);
			_removeSpecial.Unlisten(OnUseSpecial);
		}
		private void OnInstantiate(GameObject instance)
		{
			// Each new pool instance gets a PickableComponent, which InstantiateItem later fetches
			// with GetComponent.
			instance.AddComponent<PickableComponent>();
		}

		public bool IsPaused { get { return false; } }
		
		public void LateStep()
		{
			// Spawns only strictly after _next; while paused no spawn happens however late it
			// gets.
			if(!_isPause && _next < Time.time)
			{
				SpawnItem();
			}
		}
		
		private void SpawnItem()
		{
			IPickable item;
			// Draws until a non-special item comes up; a null result abandons this spawn and
			// leaves _next as it is, so the next frame tries again.
			do {
				item = _generator.Get();
				if(item == null) return;
			} while(item.Special);
			
			if(item == null) return;
			
			InstantiateItem(item);
			// The special check runs only after a regular spawn, so the special item can appear
			// only right after a normal one.
			CheckSpecialEvent();
		}
		
		public void SpawnEditor() => SpawnItem();

		/// <summary>
		/// Takes a pooled instance, injects dependencies, sets its uid, attaches the optional
		/// destroy callback, enables it, notifies the spawn listener and then positions it. Every
		/// call, including test and special spawns, draws a new _next and so restarts the regular
		/// timer.
		/// </summary>
		private bool InstantiateItem(IPickable item, Action desctroyed = null)
		{
			var instance = _pool.Get(item.Uid);
			
			var transform = instance.transform;
			var pickable = instance.GetComponent<PickableComponent>();
			
			// Injection happens on each reuse because the same pooled object can come back many
			// times.
			_di.Inject(pickable);

			pickable.Uid = item.Uid;
			if (desctroyed != null) pickable.OnDestroy += desctroyed;
			pickable.Enable();
			
			if (_onSpawn != null)
			{
				_onSpawn(instance);
			}

			if (item.Special == false)
			{
				transform.localPosition = new Vector3(GetPosition() * _settings.Width, 0, 0);
			}
			else
			{
				pickable.Special = true;
				transform.localPosition = new Vector3(GetSpecialPosition() * _settings.Width, 0, 0);
			}

			transform.rotation = Quaternion.identity;
			_next = _settings.Next();
			return true;
		}

		private void CheckSpecialEvent()
		{
			var itemName = "Dublon";
			// Spawns only when no "Dublon" is in the world and none is held in the special list.
			if (!_spawnedSpecialItems.Contains(itemName) && !SpecialItems.Contains(itemName))
			{
				var requiredTime = _specialSpawnTime[itemName];
				if (Time.time > requiredTime)
				{
					// The destroy callback clears the in-world entry, so the next cycle after 180
					// more seconds may spawn another.
					if (InstantiateItem(_generator.Get(itemName), () => _spawnedSpecialItems.Remove(itemName)))
					{
						_specialSpawnTime[itemName] = Time.time + 180; // 3 minutes
						_spawnedSpecialItems.Add(itemName);
					}
				}
			}
		}

		/// <summary>
		/// Rejection sampling: up to ten uniform draws, each kept with probability Curve(pos); for
		/// example, a draw of 0.3 where the curve gives 0.6 is kept 60% of the time. After ten
		/// rejections a plain uniform draw is used, so the result always lies in -0.5..0.5.
		/// </summary>
		private float GetPosition()
		{
			for (int i = 0; i < 10; i++)
			{
				var pos = Random.Range(-0.5f, 0.5f);
				if (Random.value < _settings.Curve.Evaluate(pos)) return pos;
			}
			return Random.Range(-0.5f, 0.5f);
		}

		/// <summary>
		/// Same sampling over -0.1..0.1 with SpecialCurve, so with Width 100 special items land
		/// between X -10 and 10.
		/// </summary>
		private float GetSpecialPosition()
		{
			for (int i = 0; i < 10; i++)
			{
				var pos = Random.Range(-0.1f, 0.1f);
				if (Random.value < _settings.SpecialCurve.Evaluate(pos)) return pos;
			}
			return Random.Range(-0.1f, 0.1f);
		}
		
		/// <summary>
		/// Example: _next is 60 and pause comes at 55, storing 5; resume at 100 sets _next to 105.
		/// </summary>
		private void OnPause(bool pause)
		{
			if (pause)
			{
				_isPause = pause;
				_timeDifference = _next - Time.time;
			}
			else
			{
				_isPause = pause;
				_next = _timeDifference + Time.time;
			}
		}
	}
}
