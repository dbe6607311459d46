/*
 * Shows a simple title-and-text description. The object's name selects an entry in the description
 * database, and that entry's keys are localized into the simple view anchored to the object.
 */
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public partial class ObjectDescriptionManager : BaseDescriptionManager
    {
        private readonly LocalizationManager _localization;

        public ObjectDescriptionManager(DescriptionBase db, LocalizationManager localization)
        {
            _db = db;
            _localization = localization;
        }
    
        public override ObjectDescriptionType Type => ObjectDescriptionType.Standart;
        public override DescriptionType TypeDescription => DescriptionType.Simple;

        public override void Show(BaseObjectDescription obj, BaseDescription description)
        {
            // The object's Name is a description database key; its title and text keys are then
            // localized with the single-argument Get.
            var dbDescription = _db.GetDescription(obj.Name);
        
            var titleStr = _localization.Get(dbDescription.TitleKey);
            var textStr = _localization.Get(dbDescription.TextKey);

            // The cast throws unless the Simple view is a SimpleDescription, and obj.transform
            // must be a RectTransform.
            var descriptionBuilding = (SimpleDescription)description;
            descriptionBuilding.Init(titleStr, textStr, (RectTransform)obj.transform);
            obj.Init(descriptionBuilding.transform, descriptionBuilding.Draw);
        }
    }
}
