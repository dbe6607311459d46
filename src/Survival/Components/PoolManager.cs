/*
 * Keeps a pool of objects per uid. Get returns the first inactive instance for the uid. If there
 * is none, it instantiates the provider's prefab through the Zenject container so its [Inject]
 * members are filled, adds it to the pool and notifies the single listener set by Listen. Objects
 * return to the pool only by being deactivated elsewhere; the pool never removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Survival.Components
{
	public partial class PoolManager : MonoBehaviour
	{
		[Inject] private DiContainer _diContainer;
		[Inject] private Survival.Models.IPrefabProvider _provider;

		private Action<GameObject> _onInstantiate;
		private readonly Dictionary<string, List<GameObject>> _dictionary = new Dictionary<string, List<GameObject>>();

		public Survival.Controllers.PickableSpawner Spawner { get; set; }
		private void Start()
		{
			base.transform.SetAsLastSibling();
			this.transform.hierarchyCapacity = 100;
		}

		public void Listen(Action<GameObject> onInstantiate)
		{
			this._onInstantiate = onInstantiate;
		}

		public void Unlisten()
		{
			this._onInstantiate = null;
		}

		public GameObject Get(string uid)
		{
			List<GameObject> pool = this.Find(uid);
			GameObject instance = pool.FirstOrDefault((GameObject x) => !x.activeSelf);
			if (instance == null)
			{
				instance = this._diContainer.InstantiatePrefab(this._provider.Get(uid));
				// worldPositionStays false keeps the prefab's local transform under the pool root.
				instance.transform.SetParent(base.transform, false);
				pool.Add(instance);
				if (this._onInstantiate != null)
				{
					this._onInstantiate(instance);
				}
			}
			else
			{
				// Reused objects may have been unparented, for example by
				// PickableComponent.Destroy, so they are parented back here.
				instance.transform.SetParent(base.transform, false);
			}
			return instance;
		}

		private List<GameObject> Find(string uid)
		{
			if (!this._dictionary.ContainsKey(uid))
			{
				this._dictionary[uid] = new List<GameObject>();
			}
			return this._dictionary[uid];
		}
	}
}
