/*
 * Maps uids to prefab objects through a serialized list of uid–object pairs; Get throws when no
 * entry, or more than one entry, has the uid.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Item Prefabs", fileName = "ItemPregabs")]
	public partial class ItemPrefabs : ScriptableObject, IPrefabProvider
	{
		[SerializeField] private System.Collections.Generic.List<Prefab> _icons = new System.Collections.Generic.List<Prefab>();

		public GameObject Get(string uid)
		{
			return _icons.Single(x => x.Uid == uid).Object;
		}

		/// <summary>
		/// Serializable pair that is edited in the inspector and only read from code.
		/// </summary>
		[Serializable]
		public class Prefab
		{
			[SerializeField] private string _uid;
			[SerializeField] private GameObject _object;

			public GameObject Object
			{
				get { return _object; }
			}

			public string Uid
			{
				get { return _uid; }
			}
		}
	}
}
