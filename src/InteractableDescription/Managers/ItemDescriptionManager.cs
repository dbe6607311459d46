/*
 * Shows the description of the currently selected inventory cell. Show picks a layout from the
 * selected thing's kind, asks the item view for the matching part and hands that part to the
 * object. The view is kept so that later selection changes refresh it. The constructor subscribes
 * to selection changes and level unload, and both subscriptions are dropped when the level
 * unloads.
 */
using System;
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Views;
using LoadLevelManager.Signals;
using Survival.Controllers;
using Survival.Models;
using Things.Enums;
using Things.Models;
using UnityEngine;
using Zenject;

namespace InteractableDescription.Managers
{
    public partial class ItemDescriptionManager : BaseDescriptionManager
    {
        private readonly LocalizationManager _localization;
        private readonly SelectionManager _selectionManager;
        private readonly UnloadLevel _unloadLevel;
        private readonly Items _itemsDb;
        private readonly Stations _stationsDb;
        private ItemDescriptionView _view;

        public ItemDescriptionManager(DescriptionBase db, LocalizationManager localization, Items itemsDB, Stations stationsDb, SelectionManager selectionManager, UnloadLevel unloadLevel)
        {
            _db = db;
            _localization = localization;
            _itemsDb = itemsDB;
            _stationsDb = stationsDb;
            _selectionManager = selectionManager;
            _unloadLevel = unloadLevel;

            // Selection changes redraw the last shown view; the unload signal removes both
            // subscriptions.
            _selectionManager.Listen(Refresh);
            _unloadLevel.Listen(Dispose);
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Item;
        public override DescriptionType TypeDescription => DescriptionType.Item;

        private void Dispose()
        {
            _selectionManager.Unlisten(Refresh);
            _unloadLevel.Unlisten(Dispose);
        }

        public override void Show(Test.BaseObjectDescription obj, BaseDescription description)
        {
            try
            {
                // Kept so Refresh can redraw the same view later.
                _view = (ItemDescriptionView)description;
                // The shown data come from the current selection, not from obj; obj only supplies
                // the anchor and receives the view.
                var cell = _selectionManager.Selected;
                var item = cell.Thing;
                // Kinds not listed keep the Item layout. For example, Weapon maps to Tools and
                // Consumable maps to Food.
                var type = ItemDescriptionType.Item;
                switch (item.Kind)
                {
                    case ThingClass.Food:
                    case ThingClass.Consumable:
                        type = ItemDescriptionType.Food;
                        break;
                    case ThingClass.Build:
                    case ThingClass.SingleBuild:
                        type = ItemDescriptionType.Station;
                        break;
                    case ThingClass.Tools:
                    case ThingClass.Weapon:
                        type = ItemDescriptionType.Tools;
                        break;
                }

                var descriptionItem = _view.Init(type, cell, (RectTransform) obj.transform);
                // A null result from Init is logged with the item uid, and obj is left without a
                // view.
                if (descriptionItem == null)
                {
                    Debug.LogError($"No Description for {item.Uid}");
                    return;
                }

                obj.Init(descriptionItem.transform, descriptionItem.Draw);
            }
            catch (NullReferenceException e)
            {
                // A null selection or thing ends up here and is only logged; other exception
                // types, such as a failed cast, still propagate.
                Debug.LogError("Null in Show [ItemDescriptionManager] " + e.Message);
            }
        }

        private void Refresh()
        {
            // Unity's bool check is false before the first Show and after the view is destroyed.
            if (_view)
                _view.Refresh();
        }
    }
}
