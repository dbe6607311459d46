/*
 * An alert that shows current thirst and hunger, each as an integer with a tint colour, and has
 * close and inventory buttons bound to caller callbacks.
 */
using System;
using Acme.Gui.Abstractions;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public class UIThirstHungerAlertView : AbstractWindowPrefab
    {
        [SerializeField] private Image _thirstImage;
        [SerializeField] private Text _thirstText;
        [SerializeField] private Image _hungerImage;
        [SerializeField] private Text _hungerText;
        [SerializeField] private UISimpleButton _close;
        [SerializeField] private UISimpleButton _inventory;
        
        public void Listen(Action onClose, Action onInventory)
        {
            _close.Listen(onClose);
            // The close callback also goes to the base ListenClose, in addition to the button.
            ListenClose(onClose);
            _inventory.Listen(onInventory);
        }

        public override void Unlisten()
        {
            _close.Unlisten();
            _inventory.Unlisten();
        }

        /// <summary>
        /// The caller picks the colour; this only tints the icon and prints count, so 7 shows as
        /// "7".
        /// </summary>
        public void SetHunger(int count, Color color)
        {
            _hungerImage.color = color;
            _hungerText.text = count.ToString();
        }

        /// <summary>
        /// Works the same way as SetHunger, for the thirst icon and text.
        /// </summary>
        public void SetThirst(int count, Color color)
        {
            _thirstImage.color = color;
            _thirstText.text = count.ToString();
        }
    }
}
