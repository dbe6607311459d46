using Containers.Controllers;
using Survival.Signals;
using Things.Models;

namespace Survival.Controllers
{
	/// <summary>Crafts recipes out of the player's belt and backpack: the ingredients (times the quantity) and the
	/// tools must be there; crafting takes the ingredients out, puts the result in and fires ItemCrafted.</summary>
	public class CraftingQueue
	{
		private readonly StackContainer _inventory;
		private readonly ItemCrafted _onItemCrafted;

		public CraftingQueue(StackContainer inventory, ItemCrafted onItemCrafted)
		{
			_inventory = inventory;
			_onItemCrafted = onItemCrafted;
		}

		public bool Check(Recipe recipe, int quantity)
		{
			foreach (var ingredient in recipe.Ingredients)
			{
				if (string.IsNullOrEmpty(ingredient.Thing.Uid)) continue;
				if (_inventory.Count(ingredient.Thing) < ingredient.Amount * quantity) return false;
			}
			foreach (var tool in recipe.Tools)
			{
				if (!_inventory.Contains(tool)) return false;
			}
			return true;
		}

		public void Apply(Recipe recipe, int quantity)
		{
			if (!Check(recipe, quantity)) return;
			foreach (var ingredient in recipe.Ingredients)
			{
				if (string.IsNullOrEmpty(ingredient.Thing.Uid)) continue;
				_inventory.Remove(ingredient.Thing, ingredient.Amount * quantity);
			}
			_inventory.Put(recipe.Result.Thing, recipe.Result.Amount * quantity);
			_onItemCrafted.Fire();
		}
	}
}
