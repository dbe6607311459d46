/*
 * Alert window with header, attention and description texts. Start reparents it under the scene's
 * HUD controller when one is found. The close button, the ok button and the base window's close
 * handling all report to the one callback from Listen, and Refresh writes the three texts.
 */
using System;
using Acme.Gui.Abstractions;
using UnityEngine;
using Survival.Widgets.UI.Button;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public partial class UIAlertAttentionPopup : AbstractWindowPrefab
    {
        #region Text
        
        [SerializeField] private Text _header = null;
        [SerializeField] private Text _attention = null;
        [SerializeField] private Text _description = null;
        [SerializeField] private UISimpleButton _closeButton;
        [SerializeField] private UISimpleButton _okButton;

        #endregion

        private void Start()
        {
            var hud = FindObjectOfType<Acme.Gui.UIHudController>();
            // Without a HUD controller in the scene, the popup stays under its current parent.
            if (hud != null) transform.parent = hud.transform;
        }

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

        public void Refresh(string header, string attention, string description)
        {
            _header.text = header;
            _description.text = description;
            _attention.text = attention;
        }
    }
}
