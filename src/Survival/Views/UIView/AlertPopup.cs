/*
 * Alert window with a header and a description. Refresh sets the two texts, and Listen routes
 * every way of dismissing the window to one callback.
 */
using Acme.Gui.Abstractions;
using System;
using UnityEngine;
using Survival.Widgets.UI.Button;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public partial class UIAlertPopup : AbstractWindowPrefab
    {
        #region Text

        [SerializeField] private Text _header = null;
        [SerializeField] private Text _description = null;
        [SerializeField] private UISimpleButton _closeButton;
        [SerializeField] private UISimpleButton _okButton;

        #endregion

        /// <summary>
        /// The close button, the ok button and the base window's close handling all call the same
        /// onClose, so a caller cannot tell confirmation from dismissal.
        /// </summary>
        public void Listen(Action onClose)
        {
            _closeButton.Listen(onClose);
            ListenClose(onClose);
            _okButton.Listen(onClose);
        }

        public override void Unlisten()
        {
            _closeButton.Unlisten();
            _okButton.Unlisten();
        }

        public void Refresh(string header,  string description)
        {
            _header.text = header;
            _description.text = description;
        }
    }
}
