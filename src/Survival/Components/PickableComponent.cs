/*
 * Marks a scene object as pickable and carries its item Uid and Special flag. Destroy deactivates
 * and unparents the object, which makes it reusable by PoolManager.Get. The resulting OnDisable
 * raises OnDestroy once and then clears its subscribers.
 */
using System;
using Survival.Controllers;
using UnityEngine;

namespace Survival.Components
{
	public partial class PickableComponent : MonoBehaviour
	{
		[SerializeField] private string _uid;
		[SerializeField] private bool _special;

		[Zenject.Inject] private Statistics.Signals.StatisticsInc _statisticsInc;

		public string Uid
		{
			get
			{
				return this._uid;
			}
			set
			{
				this._uid = value;
			}
		}

		public bool IsPickable { get; set; }
		public bool Special
		{
			get
			{
				return this._special;
			}
			set
			{
				this._special = value;
			}
		}
		public event Action OnDestroy = delegate
		{
		};

		public void Enable()
		{
			this.gameObject.SetActive(true);
			base.GetComponent<Collider>().enabled = true;
		}

		public void Disable()
		{
			base.GetComponent<Collider>().enabled = false;
		}

		public void Destroy()
		{
			if (this.gameObject == null)
			{
				return;
			}
			// Deactivation happens only when a uid is set and the statistics signal has been
			// injected; otherwise the object stays active.
			if (string.IsNullOrEmpty(this._uid))
			{
				return;
			}
			if (this._statisticsInc == null)
			{
				return;
			}
			this.gameObject.SetActive(false);
			base.transform.SetParent(null);
		}

		private void OnDisable()
		{
			// Subscribers are dropped after firing, so each one must subscribe again after the
			// object is reused.
			this.OnDestroy();
			this.OnDestroy = delegate
			{
			};
		}
	}
}
