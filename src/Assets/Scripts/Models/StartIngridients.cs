using Things.Models;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Survival/StartIngridients", fileName = "StartIngridients")]
	public partial class StartIngridients : ScriptableObject
	{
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
