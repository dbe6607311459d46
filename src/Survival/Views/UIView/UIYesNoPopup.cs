/*
 * A yes/no confirmation popup whose description text is set through Refresh.
 */
using System;
using Acme.Gui.Abstractions;
using UnityEngine;
using Survival.Widgets.UI.Button;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public class YesNoPopup : AbstractWindowPrefab
    {
       
        [SerializeField] private Text _description;
        [SerializeField] private UISimpleButton _closeButton;
        [SerializeField] private UISimpleButton _noButton;
        [SerializeField] private UISimpleButton _yesButton;
        /// <summary>
        /// The close button, the no button and the base close path all run onClose, so declining
        /// and dismissing are handled the same way; only yes runs onYes.
        /// </summary>
        public void Listen(Action onYes, Action onClose)
        {
            _closeButton.Listen(onClose);
            _noButton.Listen(onClose);
            _yesButton.Listen(onYes);
            ListenClose(onClose);
        }

        public override void Unlisten()
        {
            _closeButton.Unlisten();
            _noButton.Unlisten();
            _yesButton.Unlisten();
        }

        public void Refresh(string description)
        {
            _description.text = description;
        }
    }
}
