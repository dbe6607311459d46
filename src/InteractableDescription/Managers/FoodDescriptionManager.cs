/*
 * Shows the food description for an object. The localized name and description plus the item icon
 * are put into the food view, anchored to the object. The object is then given the view and its
 * draw callback, and the interface tree update signal fires last.
 */
using Acme.Localization.Controllers;
using InteractableDescription.Enums;
using InteractableDescription.Views;
using InteractableInterface.Signals;
using Things.Models;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public partial class FoodDescriptionManager : Abstracts.BaseDescriptionManager
    {
        private readonly LocalizationManager _localization;
        private readonly UpdateInterfaceTree _updateTree;
        private readonly Items _itemsDb;

        public FoodDescriptionManager(DescriptionBase db, LocalizationManager localization,UpdateInterfaceTree updateTree,
            Items itemsDB)
        {
            _db = db;
            _localization = localization;
            _itemsDb = itemsDB;
            _updateTree = updateTree;
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Food;
        public override DescriptionType TypeDescription => DescriptionType.Food;
    
        public override void Show(Test.BaseObjectDescription obj, BaseDescription description)
        {
            // The cast throws if the view registered for DescriptionType.Food is not a
            // FoodDescription.
            var descriptionItem = (FoodDescription)description;
        
            // The object's Name serves both as the localization key, with Name or Description as
            // the second argument, and as the item id for the icon lookup.
            var itemStr = _localization.Get(obj.Name, "Name");
            var descriptionStr = _localization.Get(obj.Name, "Description");
            var item = _itemsDb.Get(obj.Name);

            // obj.transform must be a RectTransform or this cast throws.
            descriptionItem.Init(itemStr, descriptionStr, item.Icon, (RectTransform)obj.transform);
            obj.Init(description.transform, description.Draw);
            _updateTree.Fire();
        }
    }
}
