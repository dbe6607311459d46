/*
 * Clickable marker for an item that fires the base class's shared click signal, but only once an
 * item has been assigned.
 */
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InteractableDescription.Views {
    public partial class ItemObjectDescription : Test.BaseObjectDescription, IPointerClickHandler {
        private Item _item;
        private Enums.ObjectDescriptionType _type;

        public ItemObjectDescription() {
            _type = Enums.ObjectDescriptionType.Item;
        }

        public override Enums.ObjectDescriptionType Type => Enums.ObjectDescriptionType.Item;
        /// <summary>
        /// Empty until SetItem assigns an item, then the item's nested uid string.
        /// </summary>
        public override string Name => _item != null ? _item.Uid.Uid : string.Empty;

        public void SetItem( Item item ) {
            _item = item;
        }
        
        public void OnPointerClick(PointerEventData eventData) {
            if (_item == null)
                return;
            _onClick.Fire(this);
        }
    }
}
