/*
 * Backs the crafting info panel. When a recipe is selected it shows the recipe's name, description
 * and ingredient counts, and it picks the craft button state. On craft it applies the recipe to
 * the crafting queue, puts the result on the belt, and reports statistics, analytics and tutorial
 * progress. A shared observable flag marks a craft in progress: while it is set, SetRecipe ignores
 * new selections, and OnCraft clears it and reruns SetRecipe so the counts show the consumed
 * ingredients. Listen subscribes to the recipe-selection and item-crafted signals, clears the
 * selection and loads the player data read by the level check.
 */
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using Containers.Controllers;
using Observer;
using Observer.Models;
using Statistics.Models;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Interfaces;
using Survival.Signals;
using Survival.Views.Panels;
using System.Collections.Generic;
using System.Linq;
using Things;
using Things.Enums;
using Things.Models;
using UnityEngine;
using Save.Models;
using Quests;
using Construct.Model;

namespace Survival.Windows.Panels
{
	public partial class CraftInfoManager : ICrafting, IPanel
    {
		public partial class Transitions
		{
			public readonly			Acme.Gui.Signals.OpenSignal<BackpackManager, string> Backpack;

			public					Transitions(WindowsController window)
			{
				Backpack			= window.Window<BackpackManager, string>();
			}
		}
		public string		Uid => "CraftInfo";

		private readonly UICraftInfoPanel		_panel;
		private readonly Items					_db;
		private readonly AnalyticsManager		_analytics;
		private readonly CraftingQueue			_queue;
		private readonly StackContainer			_inventory;
		private readonly LocalizationManager	_localization;
		private readonly RecipeSelect			_onSelect;
		private readonly StatisticsInc			_statisticsInc;
		private readonly Survival.Controllers.PlayerManager _playerManager;
		private readonly Transitions			_transitions;
		private readonly HudBeltManager			_beltManager;
		private readonly ObserverManager		_observerManager;
		private readonly EventMessage			_eventMessage;
		private readonly QuestManager			_questManager;
		private readonly ItemCrafted			_onItemCrafted;
		private readonly Builder				_builder;
		/// <summary>
		/// Passed by reference to the observer manager in the constructor under the name
		/// IsCrafting, and read and written through the _isCrafting property.
		/// </summary>
		private Observable<bool>				_observerIsCrafting;
		private Recipe							_selected;
		private PlayerJson						_player;
		private int								_quantity;
		private bool _isCrafting
		{
			get
			{
				return _observerIsCrafting.Value;
			}
			set
			{
				_observerIsCrafting.SetValue(value);
			}
		}

		public CraftInfoManager(UICraftInfoPanel panel, Items db, AnalyticsManager analytics, CraftingQueue queue, StackContainer inventory, LocalizationManager localization, RecipeSelect onSelect, StatisticsInc statisticsInc, 
			Survival.Controllers.PlayerManager playerManager, Transitions transitions, HudBeltManager beltManager, ObserverManager observerManager, EventMessage eventMessage, QuestManager questManager, 
			ItemCrafted onItemCrafted, Builder builder
		)
		{
			_quantity			= 1;
			_observerIsCrafting = new Observable<bool>("IsCrafting", true);
			_analytics			= analytics;
			_queue				= queue;
			_inventory			= inventory;
			_localization		= localization;
			_onSelect			= onSelect;
			_statisticsInc		= statisticsInc;
			_playerManager		= playerManager;
			_panel				= panel;
			_db					= db;
			_transitions		= transitions;
			_beltManager		= beltManager;
			_observerManager	= observerManager;
			_eventMessage		= eventMessage;
			_onItemCrafted		= onItemCrafted;
			_builder			= builder;

			_questManager = questManager;

			_observerManager.RegisterObservable(ref _observerIsCrafting);
		}

		public void Attach(Transform parent)
		{
			_panel.Attach(parent);
		}
		public void Detach()
		{
			_panel.Detach();
		}
		public void Listen() 
		{ 
			_panel.Listen(OnCraftStart, OnCraft, OnInventory, RefreshButton);
			_onSelect.Listen(SetRecipe);
			_onItemCrafted.Listen(OnItemCrafted);
			_panel.Deselect();
			_selected			= null;

			// Safe to call before _player is loaded, because with no recipe selected RefreshButton
			// returns before it reads the player.
			RefreshButton();

			_player = _playerManager.GetPlayerJson();
		}
		public void Unlisten() 
		{ 
			_panel.Unlisten();
			_onItemCrafted.Unlisten(OnItemCrafted);
			_onSelect.Unlisten(SetRecipe);
		}

		private void OnCraftStart()
		{
			_isCrafting = true;
		}

		private void OnItemCrafted()
		{
			_beltManager.OnBelt(_selected.Result.Item);
		}

		private void OnInventory()
		{
			_transitions.Backpack.Fire("InventoryInfoNEW");
		}

		private void RefreshButton()
		{
			if (_selected == null)
			{
				_panel.SetCraft(false);
				_panel.SetLabel(false);
				return;
			}

			// Checks run in priority order: player level, inventory room for the result,
			// uniqueness, then whether the queue can craft one unit. Only the last branch can
			// enable the craft button.
			if (_player.Level < _selected.Level)
            {
				// Shows the recipe level plus one, so a recipe of level 3 displays 4. This matches
				// the one-based shift ExpirienceManager uses for the player level.
				_panel.SetLevel(_selected.Level + 1);
            }
			else if (_inventory.IsEnoughSpace(_selected.Result.Thing, _selected.Result.Amount) == false)
			{
				_panel.SetInventoryButton();
			}
			else if(CheckForUniqueBuildedItem() || CheckForUniqueTools())
			{
				_panel.SetCraft(false);
				_panel.SetLabel(true);
			}
			else
			{
				_panel.SetCraft(_queue.Check(_selected, 1));
				_panel.SetLabel(false);
			}
		}

		private bool OnCraft()
		{
			// Rejects a quantity below one, a missing selection, or a quantity the queue cannot
			// craft.
			if(_quantity < 1 || _selected == null || _queue.Check(_selected, _quantity) == false)
			{
				return false;
			}

			Debug.Log("craft");
			// When a unique result is already owned, the selection and the crafting flag are
			// cleared and the recipe is not applied.
			if (CheckForUniqueTools() || CheckForUniqueBuildedItem())
			{
				D.Log("Unique");
				_selected = null;
				_isCrafting = false;
				return false;
			}			

			_queue.Apply(_selected, _quantity);

			_beltManager.OnBelt(_selected.Result.Item);

			// Ingredient slots with an empty Uid are dropped. The remaining Uids become dictionary
			// keys, and ToDictionary throws if two of them share a Uid.
			var ingredients = _selected.Ingredients.Where(ingredient => !string.IsNullOrEmpty(ingredient.Thing.Uid));

			var dictionary = new Dictionary<string, object>()
			{
				{"type", _selected.Kind.ToString()},
				{"item", _selected.Uid},
				{"quantity", _quantity.ToString()},
				{"ingredients", ingredients.ToDictionary(t => t.Thing.Uid, t => t.Amount.ToString())}
			};

			_statisticsInc.Fire("craft.item." + _selected.Uid);

			if (_player.IsDoneTutorial == false)
			{
				// Each listed tutorial craft finishes its step only while the matching tutorial
				// quest is started. For example, Bonfire with Tutorial05 sends CraftBonfire.
				if ((_selected.Uid == "WoodenSpear" && _questManager.Started.Exists(p => p.Uid == "Tutorial03")) ||
					(_selected.Uid == "Fishingrod" && _questManager.Started.Exists(p => p.Uid == "Tutorial04")) ||
					(_selected.Uid == "RainCatcher" && _questManager.Started.Exists(p => p.Uid == "Tutorial07")) ||
					(_selected.Uid == "Bonfire" && _questManager.Started.Exists(p => p.Uid == "Tutorial05")))
				{
					_eventMessage.Fire($"Craft{_selected.Uid}", EventMessageType.Finish);
				}
			}

			_analytics.Event("game.craft.item", dictionary);

			// The flag is cleared first because SetRecipe returns early while it is set. This lets
			// the panel redraw with counts taken after the ingredients were used.
			_isCrafting = false;
			SetRecipe(_selected);

			return true;
		}

		private bool CheckForUniqueBuildedItem()
		{
			Debug.Log(_selected.Result.Thing.Uid);
			// A single-build result counts as owned if it is in a chest, has already been built,
			// or is in the inventory.
			return _selected.Result.Item.Kind == ThingClass.SingleBuild && (_builder.IsItemInChest(_selected.Result.Thing.Uid) 
				|| _builder.IsItemAlreadyBuilded(_selected.Result.Thing.Uid) || _inventory.Contains(_selected.Result.Thing));
		}

		private bool CheckForUniqueTools()
		{
			// A tool counts as owned if it is in the inventory or in a chest. Build state is not
			// checked for tools.
			return _selected.Result.Item.Kind == ThingClass.Tools && (_inventory.Contains(_selected.Result.Thing) || _builder.IsItemInChest(_selected.Result.Thing.Uid));
		}

		private void SetRecipe(Recipe recipe)
		{
			if (_isCrafting == true)
			{
				return;
			}

			var icons = new List<UICraftInfoPanel.Icon>();
			_selected = recipe;

			foreach (var ingredient in recipe.Ingredients)
			{
				// A null icon keeps the slot position for an empty ingredient, so each icon stays
				// aligned with its slot.
				if (string.IsNullOrEmpty(ingredient.Thing.Uid))
				{
					icons.Add(null);
					continue;
				}

				icons.Add(new UICraftInfoPanel.Icon
				{
					Sprite = _db.Get(ingredient.Thing).Icon,
					Require = ingredient.Amount,
					Total = _inventory.Count(ingredient.Thing)
				});
			}

			// Only the first tool is shown, with a requirement of one. The null in the else branch
			// keeps the array length at the ingredient count plus one.
			if (recipe.Tools.Length > 0)
			{
				icons.Add(new UICraftInfoPanel.Icon
				{
					Sprite = _db.Get(recipe.Tools[0]).Icon,
					Require = 1,
					Total = _inventory.Count(recipe.Tools[0])
				});
			}
			else
			{
				icons.Add(null);
			}

			_panel.SetInfo(_localization.Get(recipe.Uid, "Name"), _localization.Get(recipe.Uid, "Description"), recipe.Icon, icons.ToArray());
			RefreshButton();
		}
	}
}
