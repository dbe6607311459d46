/*
 * Handles text links whose name is a dotted command. Depending on the first part, it opens the
 * named station in the scene, opens crafting for an item, or shows a localized item description in
 * the link view. All of this is skipped while the game is paused, as tracked from the Pause
 * signal.
 */
using System;
using Acme.Localization.Controllers;
using Installers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;
using Survival.Components;
using Survival.Signals;
using Survival.Windows.Panels;

namespace InteractableDescription.Managers
{
    public partial class LinkDescriptionManager : BaseDescriptionManager
    {
        private readonly LocalizationManager _localization;
        private readonly Pause _pause;
        private readonly HudControlsManager _hudControlsManager;
        private readonly OpenStation _openStation;
        /// <summary>
        /// Set from the Pause signal; while it is true, Show does nothing.
        /// </summary>
        private bool _isPause;

        public LinkDescriptionManager(DescriptionBase db, LocalizationManager localization,
            HudControlsManager hudControlsManager, OpenStation openStation, Pause pause)
        {
            _db = db;
            _localization = localization;
            _hudControlsManager = hudControlsManager;
            _openStation = openStation;
            _pause = pause;
            _pause.Listen(OnPause);
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Link;
        public override DescriptionType TypeDescription => DescriptionType.Link;

        public override void Show(BaseObjectDescription obj, BaseDescription description)
        {
            if (_isPause)
                return;
            
            // Splitting "Station.Forge" gives ["Station","Forge"]. Empty entries are dropped, so
            // "Craft." gives just ["Craft"], while an empty name gives no parts and parts[0]
            // throws.
            var parts = obj.Name.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
            var type = parts[0];

            // Unknown prefixes do nothing. Station and Description read parts[1] and throw when it
            // is missing, and any parts past index 1 are ignored.
            switch (type)
            {
                case "Station":
                    ShowStationReciept(parts[1]);
                    break;
                case "Craft":
                    // Craft links release obj before opening crafting and never use the
                    // description view.
                    obj.Dispose();
                    ShowItemInCraft(parts);
                    break;
                case "Description":
                    ShowItemDescription(parts[1], obj, description);
                    break;
            }
        }

        private void ShowStationReciept(string station)
        {
            // Searches the scene's active station components; the first whose Station equals the
            // name is opened, and no match does nothing.
            var stationComponents = UnityEngine.Object.FindObjectsOfType<UIStationComponent>();
            foreach (var component in stationComponents)
            {
                if (!component.Station.Equals(station))
                    continue;

                _openStation.Fire(component);
                return;
            }
        }

        private void ShowItemDescription(string key, BaseObjectDescription obj, BaseDescription description)
        {
            var itemStr = _localization.Get(key, "Name");
            var descriptionStr = _localization.Get(key, "Description");

            var descriptionItem = (LinkDescription) description;
            descriptionItem.Init(itemStr, descriptionStr, obj.transform);
            obj.Init(descriptionItem.transform, descriptionItem.Draw);
        }

        private void ShowItemInCraft(string[] parts)
        {
            // A bare Craft link passes an empty string: ["Craft"] gives "" while ["Craft","Rope"]
            // gives "Rope".
            _hudControlsManager.OnCrafting(parts.Length != 1 ? parts[1] : string.Empty);
        }

        private void OnPause(bool onPause)
        {
            _isPause = onPause;
        }
    }
}
