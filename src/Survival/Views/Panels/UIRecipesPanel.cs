/*
 * Lists recipes as pooled UIRecipeSlot items in a scroll view. Each slot carries a localized name,
 * an icon, the recipe uid as its interactable uid, and an index callback. Two indices are kept:
 * _indexCurrent records the last index sent through _onSelect, and _previous records which slot is
 * highlighted. FocusElement scrolls to a slot, fires _onSelect immediately and clicks the slot's
 * interactable one frame later through a coroutine. Listen re-clicks the last selection when the
 * panel is wired again.
 */
namespace Survival.Views.Panels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Acme.Gui.Abstractions;
    using Acme.Localization.Controllers;
    using InteractableInterface.Signals;
    using InteractableInterface.StandartView;
    using Things.Models;
    using UnityEngine;
    using UnityEngine.UI;
    using Widgets;
    using Zenject;

    public partial class UIRecipesPanel : AbstractPanel 
    {
        #region INSPECTOR
        [SerializeField] private Scrollbar _scroll;
        [SerializeField] private UIRecipeSlot _recipePrefab;
        [SerializeField] private Transform _recipesContainer;
        [SerializeField] private ScrollToObject _scrollToObject;
        #endregion

        [Inject] private LocalizationManager _localization;

        [Inject] private DiContainer _container;
        [Inject] private UpdateInterfaceTree _interactableUpdate;

        private Action<int> _onSelect;
        
        /// <summary>
        /// -1 means nothing is selected; Unlisten restores it.
        /// </summary>
        private int _indexCurrent;

        private readonly List<UIRecipeSlot> _recipes;
        private readonly List<InteractableComponent> _interactables;
        private Coroutine _focusRoutine;

        public UIRecipesPanel()
        {
            this._indexCurrent = -1;
            this._recipes = new List<UIRecipeSlot>();
            this._interactables = new List<InteractableComponent>();
        }

        public void Listen(Action<int> onSelect, Action onReset)
        {
            this._onSelect = onSelect;
            // SetCurrent is appended, so every selection also records its index. Slots get the
            // delegate's value when SetRecipes runs, so Listen should come first for slots to
            // report selections.
            this._onSelect += this.SetCurrent;

            // Replays the remembered selection as a delayed click; nothing happens when it is -1.
            this.InvokeSelect(this._indexCurrent);
        }

         public override void Unlisten()
        {
            foreach (var recipe in this._recipes)
            {
                recipe.Unlisten();
            }
            // Removing SetCurrent leaves only the caller's callback in _onSelect.
            this._onSelect -= this.SetCurrent;
            
            this._indexCurrent = -1;
        }

        private void SetCurrent(int index)
        {
            this._indexCurrent = index;
        }

        /// <summary>
        /// Index of the highlighted slot, kept apart from _indexCurrent; -1 means none.
        /// </summary>
        int _previous = -1;

        public void SetRecipes(IEnumerable<Recipe> recipes)
        {
            foreach (var recipe in this._recipes)
            {
                recipe.gameObject.SetActive(false);
            }

            int iterator = 0;

            foreach (var recipe in recipes)
            {
                int index = iterator;

                // A slot is created only when the pool is too short. Both lists are appended
                // together, so their indices stay aligned.
                if (this._recipes.Count <= index)
                {
                    var instance = this._container.InstantiatePrefab(this._recipePrefab);
                    var slot = instance.GetComponent<UIRecipeSlot>();
                    slot.transform.SetParent(this._recipesContainer, false);
                    var interactable = slot.GetComponent<InteractableComponent>();
                    this._interactables.Add(interactable);
                    
                    slot.Deselect();

                    this._recipes.Add(slot);
                }

                this._recipes[index].gameObject.SetActive(true);
                // The interactable uid is the recipe uid, and the name is looked up under that uid
                // with the key "Name".
                this._interactables[index].SetComponentUid(recipe.Uid);
                this._recipes[index].Set(this._localization.Get(recipe.Uid, "Name"), recipe.Icon);
                this._recipes[index].Listen(index, this._onSelect);

                iterator++;
            }

            // Fired so the interactable system picks up the new uids.
            this._interactableUpdate.Fire();
        }

        public void SetPoints(int points)
        {
            
        }

        /// <summary>
        /// Сброс состояния панели.
        /// </summary>
        public void Reset()
        {
            // Sets the scrollbar value to 1 and replays the current index through _onSelect,
            // including -1 when nothing is selected.
            this._scroll.value = 1;
            this._onSelect.Invoke(this._indexCurrent);
        }

        /// <summary>
        /// Выделить элемент по индексу.
        /// </summary>
        public void Select(int index)
        {
            // Clears the previous highlight first, so Select(2) followed by Select(4) leaves only
            // slot 4 selected.
            if (this._previous != -1)
            {
                this._recipes[this._previous].Deselect();
            }

            this._recipes[index].Select();
            this._previous = index;
        }

        /// <summary>
        /// Сбросить выделение.
        /// </summary>
        public void Deselect()
        {
            if (this._previous != -1)
            {
                this._recipes[this._previous].Deselect();
                // Also clears the interactable's own selected flag, which Select doesn't set.
                this._interactables[this._previous].IsSelected = false;
            }

            this._previous = -1;
            this._scroll.value = 1;
        }

        /// <summary>
        /// Сфокусироваться на элемент.
        /// </summary>
        public void FocusElement(int index)
        {
            if (_recipes.Count == 0)
            {
                return;
            }
            
            // The scroll helper is passed one more than the slot index.
            this._scrollToObject.MoveToObject(index + 1);

            // Listeners get the index right away, and the slot's click follows one frame later.
            InvokeSelect(index);
            _onSelect.Invoke(index);
        }

        private void InvokeSelect(int index)
        {
            if (index < 0)
            {
                return;
            }

            // Stops an earlier pending focus so only the latest index gets clicked.
            if (_focusRoutine != null)
            {
                this.StopCoroutine(this._focusRoutine);
            }

            this._focusRoutine = this.StartCoroutine(this.FocusOnElement(index));
        }

        private IEnumerator FocusOnElement(int index)
        {
            // Waits one frame before clicking the slot.
            yield return 0;
            
            this._recipes[index].GetComponent<InteractableComponent>().OnPointerClick(null);
            this._focusRoutine = null;
        }
   }
}
