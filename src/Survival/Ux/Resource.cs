using System;
using Things.Enums;

namespace Survival.Ux
{
	/// <summary>A resource node's kind (ResourcesDataBase): the tool that takes it, the item and count it gives,
	/// and the seconds until it is full again.</summary>
	[Serializable]
	public class Resource
	{
		public string Uid;
		public ThingUse Tool;
		public string Item;
		public int Count = 1;
		public float Restore = 60f;
	}
}
