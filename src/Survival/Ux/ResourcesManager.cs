using System.Collections.Generic;
using DG.Tweening;
using Survival.Signals;
using Things.Enums;

namespace Survival.Ux
{
	/// <summary>The resource nodes of the scene (each ResourcesId registers itself): a full node taken with its tool
	/// gives its items, turns empty and is full again after its restore time.</summary>
	public class ResourcesManager
	{
		private readonly ResourcesDataBase _dataBase;
		private readonly AddItem _addItem;
		private readonly HashSet<string> _empty = new HashSet<string>();

		public ResourcesManager(ResourcesDataBase dataBase, AddItem addItem)
		{
			_dataBase = dataBase;
			_addItem = addItem;
		}

		public void Register(ResourcesId id)
		{
			id.Full();
		}

		public void Take(ResourcesId id, ThingUse tool)
		{
			if (id == null || _empty.Contains(id.Uid))
			{
				return;
			}

			var resource = _dataBase.Find(id.Resource);
			if (resource.Tool != tool)
			{
				return;
			}

			_addItem.Fire(resource.Item, resource.Count);
			_empty.Add(id.Uid);
			id.Empty();
			DOVirtual.DelayedCall(resource.Restore, () =>
			{
				_empty.Remove(id.Uid);
				if (id != null)
				{
					id.Full();
				}
			});
		}
	}
}
