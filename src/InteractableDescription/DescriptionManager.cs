/*
 * Routes description signals to the right per-type manager and to the one view each type owns. The
 * constructor hides every view, indexes it by its DescriptionType and subscribes to the click and
 * hide signals. A click finds the manager whose Type matches the object, fetches its view already
 * hidden, and lets the manager fill and show it. A hide fetches the same view and hides it.
 */
using System.Collections.Generic;
using System.Linq;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Signals;
using InteractableDescription.Test;
using InteractableDescription.Views;
using UnityEngine;

namespace InteractableDescription
{
    public partial class DescriptionManager
    {
        private readonly List<BaseDescriptionManager> _managers;
        /// <summary>
        /// Keyed by view type; each list holds exactly the one view added in the constructor, so
        /// only index 0 is ever read.
        /// </summary>
        private readonly Dictionary<DescriptionType, List<BaseDescription>> _descriptions;
        private readonly DescriptionClick _descriptionClick;
        private readonly DescriptionHide _descriptionHide;
    
        public DescriptionManager(List<BaseDescription> descriptions, List<BaseDescriptionManager> managers, DescriptionClick descriptionClick,
                                    DescriptionHide descriptionHide)
        {
            _descriptions = new Dictionary<DescriptionType, List<BaseDescription>>();
            _managers = managers;
            _descriptionClick = descriptionClick;
            _descriptionHide = descriptionHide;
        
            _descriptionClick.Listen(OnClick);
            _descriptionHide.Listen(OnHide);
            foreach (var description in descriptions)
            {
                // Views start hidden. Dictionary.Add throws if two views share a Type, so there
                // must be one view per DescriptionType.
                description.gameObject.SetActive(false);
                _descriptions.Add(description.Type, new List<BaseDescription>{description});
            }
        }

        private void OnHide(BaseObjectDescription obj)
        {
            // Single throws unless exactly one manager handles the object's Type.
            var manager = _managers.Single(f => f.Type == obj.Type);

            var description = GetDescriptionByType(manager.TypeDescription);

            if (description == null)
                return;

            description.Hide();
        }

        private void OnClick(BaseObjectDescription obj)
        {
            var manager = _managers.Single(f => f.Type == obj.Type);

            var description = GetDescriptionByType(manager.TypeDescription);

            if (description == null)
                return;

            manager.Show(obj, description);
        }

        public BaseDescription GetDescriptionByType(DescriptionType type)
        {
            // The indexer throws if no view was registered for this type.
            var lstDesc = _descriptions[type];

            // A missing or destroyed view (null by Unity's comparison) makes the callers ignore
            // the signal.
            if (lstDesc[0] == null)
                return null;
        
            // Every caller receives a hidden view, so OnHide hides through this line and then
            // calls Hide a second time.
            if (lstDesc[0].gameObject.activeSelf)
                lstDesc[0].Hide();

            return lstDesc[0];
        }
    }
}
