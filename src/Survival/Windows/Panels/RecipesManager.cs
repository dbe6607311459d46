/*
 * Runs the recipe list panel. It keeps only visible recipes, sorted by their Order field once at
 * construction. A slot click selects the recipe and fires RecipeSelect, except while the shared
 * IsCrafting observer holds true. FocusOnRecipie stores a recipe index that the next Listen
 * scrolls to once and then clears.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Interfaces;
using Observer;
using Survival.Controllers;
using Survival.Interfaces;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public partial class RecipesManager : ICrafting, IPanel
    {
        private readonly UIRecipesPanel _view;
        private readonly RecipeSelect _onSelect;
        private readonly SaveGameManager _saveGame;
        private readonly ObserverManager _observerManager;
        private readonly List<Recipe> _recipes;
        private readonly Observer.Interfaces.IObserver<bool> _isCrafting;
        private int _index;

        public RecipesManager(UIRecipesPanel view, Things.Models.Items items, RecipeSelect onSelect,
            SaveGameManager saveGame, ObserverManager observerManager)
        {
            // -1 means no pending focus, and Listen skips FocusElement in that case.
            _index = -1;
            _onSelect = onSelect;
            _saveGame = saveGame;
            _observerManager = observerManager;
            IEnumerable<Recipe> visible = items.Recipes.Where(recipe => recipe.IsVisible);
            _recipes = visible.ToList();
            // List.Sort is not stable, so recipes with equal Order values may appear in any
            // relative order.
            _recipes.Sort((a, b) => a.Order.CompareTo(b.Order));

            _view = view;
            // The IsCrafting observer is read on each slot click, so clicks are blocked for as
            // long as it holds true.
            _isCrafting = _observerManager.GetObserver<bool>("IsCrafting");
        }

        public string Uid { get { return "Recipes"; } }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen(OnSlot, OnReset);
            _view.SetRecipes(_recipes);
            _view.Deselect();
            // A pending focus is used once and reset, so later Listens do not scroll again unless
            // FocusOnRecipie is called first.
            if (_index != -1)
            {
                _view.FocusElement(_index);
                _index = -1;
            }
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        private void OnSlot(int index)
        {
            if (_isCrafting.Value)
            {
                return;
            }
            
            _view.Select(index);
            // The index refers to the filtered, sorted list, not to the full recipe collection.
            _onSelect.Fire(_recipes[index]);
        }
        
        private void OnReset()
        {
            
        }

        /// <summary>
        /// Only stores the index and does not touch the view. Null or empty input clears it, and an
        /// unknown Uid gives -1 from FindIndex, so nothing is focused.
        /// </summary>
        public void FocusOnRecipie(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                _index = -1;
                return;
            }
            _index = _recipes.FindIndex(f => f.Uid == value);
        }
    }
}
