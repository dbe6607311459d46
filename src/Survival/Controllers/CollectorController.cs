/*
 * When an object tagged Item enters its trigger, turns the pickable's entries into CollectItems
 * signals tagged with this collector's Uid, then destroys the pickable. Special pickables are
 * refused and left in place.
 */
using Survival.Components;
using Survival.Models;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
	public partial class CollectorController : MonoBehaviour
	{
		[Inject] private PickablesManager _pickables;
		[Inject] private Things.Models.Items _db;
		[Inject] private CollectItems _collect;

		public string Uid;

		private void OnTriggerEnter(Collider other)
		{
			if (!other.gameObject.CompareTag("Item"))
			{
				return;
			}
			PickableComponent pickable = other.transform.GetComponent<PickableComponent>();
			if (pickable && this.OnCollect(pickable))
			{
				pickable.Destroy();
			}
		}

		public bool OnCollect(PickableComponent pickable)
		{
			if (pickable.Special)
			{
				return false;
			}
			// Entries are copied first, so the loop runs over a snapshot. Special entries and
			// "Trash" are skipped, yet the method still returns true, so the pickable is removed.
			foreach (IItemEntry itemEntry in new System.Collections.Generic.List<IItemEntry>(this._pickables.Get(pickable.Uid).GetEntries()))
			{
				if (!itemEntry.Special && !(itemEntry.Uid == "Trash"))
				{
					Things.Models.Item item = this._db.Get(itemEntry.Uid);
					this._collect.Fire(this.Uid, item, itemEntry.Count);
				}
			}
			return true;
		}
	}
}
