/*
 * Asset holding the starting belt and backpack ingredients; the getters return the stored arrays
 * themselves, so changing their elements changes the asset's data.
 */
using Things.Models;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Survival/StartIngridients", fileName = "StartIngridients")]
	public partial class StartIngridients : ScriptableObject
	{
		[SerializeField] private Ingredient[] _belt;
		[SerializeField] private Ingredient[] _backpack;

		public Ingredient[] Belt
		{
			get { return _belt; }
		}

		public Ingredient[] Backpack
		{
			get { return _backpack; }
		}
	}
}
