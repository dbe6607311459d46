/*
 * Asset holding pickables; Get returns the one with the uid, null if none matches, and throws if
 * several share it.
 */
using System.Linq;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Pickables", fileName = "Pickables")]
	public partial class Pickables : ScriptableObject
	{
		[SerializeField] private System.Collections.Generic.List<Pickable> _pickables = new System.Collections.Generic.List<Pickable>();

		public IPickable Get(string uid)
		{
			return _pickables.SingleOrDefault(x => x.Uid == uid);
		}
	}
}
