/*
 * A dublon price button. Active and Deactive show or hide its game object. Open and Close switch
 * its label color, background sprite and price text between two serialized looks.
 */
using Acme.Helpers;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Map
{
    public partial class UIDublonButton : UISimpleButton
    {
        [SerializeField] private Text _text;
        [SerializeField] private Text _price;
        [SerializeField] private Image _background;
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _deactiveColor;
        [SerializeField] private Sprite _active;
        [SerializeField] private Sprite _deactive;

        public void Active()
        {
            GameObjectHelpers.Activate(gameObject);
        }

        public void Deactive()
        {
            GameObjectHelpers.Deactivate(gameObject);
        }

        /// <summary>
        /// Open gives the available look: the active color and sprite, with the price in white rich
        /// text.
        /// </summary>
        public void Open(int price)
        {
            _text.color = _activeColor;
            _price.text = $"<color=white>{price}</color>";
            _background.sprite = _active;
        }
        
        /// <summary>
        /// Close gives the unavailable look: the inactive color and sprite, with the price in red.
        /// For example, 50 becomes "&lt;color=red&gt;50&lt;/color&gt;".
        /// </summary>
        public void Close(int price)
        {
            _text.color = _deactiveColor;
            _price.text = $"<color=red>{price}</color>";
            _background.sprite = _deactive;
        }
    }
}
