/*
 * Container window that holds one instance of each detailed description and shows the one that
 * matches an item type for a cell. LateStart injects the child windows through the container so
 * their injected fields, such as the selection manager, are filled. Init looks up the localized
 * name and texts by the thing's uid, passes them to the chosen child, remembers that child as
 * current and returns it. Hide closes the current child, deactivates this view and runs its own
 * callback.
 */
using System;
using Acme.Localization.Controllers;
using InteractableDescription.Enums;
using Containers.Models;
using UnityEngine;
using Zenject;

namespace InteractableDescription.Views
{
    public partial class ItemDescriptionView : BaseDescription
    {
        [SerializeField] private ItemDescription _itemDescription;
        [SerializeField] private FoodDescription _foodDescription;
        [SerializeField] private ToolsDescription _toolsDescription;
        [SerializeField] private ToolsDescriptionBroken _toolsDescriptionBroken;
        [SerializeField] private StationDescription _stationDescription;
        [SerializeField] private StationDescriptionConstruct _stationDescriptionConstruct;

        [Inject] private DiContainer _di;
        [Inject] private LocalizationManager _localization;

        private BaseDescription _currentActive;

        public override InteractableDescription.Enums.DescriptionType Type =>
            InteractableDescription.Enums.DescriptionType.Item;

        /// <summary>
        /// Runs from the base Start after the window moves to the front. Children such as
        /// FoodDescription need the selection manager injected before their Init reads it.
        /// </summary>
        protected override void LateStart()
        {
            _di.Inject(_itemDescription);
            _di.Inject(_foodDescription);
            _di.Inject(_toolsDescription);
            _di.Inject(_toolsDescriptionBroken);
            _di.Inject(_stationDescription);
            _di.Inject(_stationDescriptionConstruct);
        }

        /// <summary>
        /// A refresh only closes everything; nothing is drawn again here.
        /// </summary>
        public void Refresh()
        {
            Hide();
        }

        public BaseDescription Init(ItemDescriptionType type, Cell cell, RectTransform target, Action onHide = null,
            bool moveable = false)
        {
            // The callback stays on this view and is not passed to the children, so it runs once,
            // when this view hides.
            _onHide = onHide;

            // Active is overridden below to only activate the object, so this view has no timeout
            // of its own.
            Active();

            // The name is upper-cased, so a localized "Axe" becomes "AXE".
            var name = _localization.Get(cell.Thing.Uid.Uid, "Name").ToUpper();

            switch (type)
            {
                case ItemDescriptionType.Item:
                    _currentActive = _itemDescription;
                    var description = _localization.Get(cell.Thing.Uid.Uid, "Description");
                    var secondDescription = _localization.Get(cell.Thing.Uid.Uid, "Description2");
                    // A second text equal to "No Translations" is shown as an empty line instead.
                    secondDescription = secondDescription == "No Translations" ? string.Empty : secondDescription;
                    _itemDescription.Init(name, description, secondDescription, cell.Thing.Icon, target);
                    break;
                case ItemDescriptionType.Food:
                    _currentActive = _foodDescription;
                    var foodDescriptionText = _localization.Get(cell.Thing.Uid.Uid, "Description");
                    _foodDescription.Init(name, foodDescriptionText, cell.Thing.Icon, target);
                    break;
                // Stations and tools also use the item window: stations get a localized
                // availability line as their second text, and tools repeat the name there.
                case ItemDescriptionType.Station:
                    _currentActive = _itemDescription;
                    var stationDescriptionText = _localization.Get(cell.Thing.Uid.Uid, "Description");
                    _itemDescription.Init(name, stationDescriptionText, _localization.Get("Interface.Station.Available"),
                        cell.Thing.Icon,
                        target);
                    break;
                case ItemDescriptionType.Tools:
                    _currentActive = _itemDescription;
                    var toolsDescriptionText = _localization.Get(cell.Thing.Uid.Uid, "Description");
                    _itemDescription.Init(name, toolsDescriptionText, name, cell.Thing.Icon, target);
                    break;
                // Any other type throws before a child is chosen, but after this view has already
                // been activated.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            return _currentActive;
        }

        /// <summary>
        /// Only activates the object; the base timer and active flag stay unset, so Tick never
        /// hides this view.
        /// </summary>
        protected override void Active()
        {
            gameObject.SetActive(true);
        }

        public override void Hide()
        {
            // Unity's object check treats a destroyed child as absent too. The child is hidden and
            // forgotten before this view deactivates and runs its callback.
            if (_currentActive)
            {
                _currentActive.Hide();
                _currentActive = null;
            }

            gameObject.SetActive(false);

            if (_onHide != null)
            {
                _onHide();
            }
        }
    }
}
