/*
 * Storage-space popup with ok, cancel, extend and close buttons and a cost text. InventoryFull
 * chooses which buttons show, Refresh fills the header, description and cost, and IsActive reports
 * the object's own active flag.
 */
using Acme.Gui.Abstractions;
using UnityEngine;
using Survival.Widgets.UI.Button;
using UnityEngine.UI;
using System;

namespace Survival.Views.UIView
{
    public partial class UINotEnoughSpacePopup : AbstractWindowPrefab
    {
        [SerializeField] private Text _header;
        [SerializeField] private Text _description;
        [SerializeField] private UISimpleButton _okButton;
        [SerializeField] private UISimpleButton _cancelButton;
        [SerializeField] private UISimpleButton _extendButton;
        [SerializeField] private UISimpleButton _closeButton;
        [SerializeField] private Text _cost;

        public void Listen(
            Action onOk,
            Action onCancel,
            Action onExtend,
            Action onClose
            )
        {
            _okButton.Listen(onOk);
            _cancelButton.Listen(onCancel);
            _extendButton.Listen(onExtend);
            _closeButton.Listen(onClose);
            ListenClose(onClose);
        }

        /// <summary>
        /// InventoryFull(true) shows ok and hides cancel and extend; false does the reverse. The
        /// close button is left as it is.
        /// </summary>
        public void InventoryFull(bool isFull)
        {
            _okButton.gameObject.SetActive(isFull);
            _cancelButton.gameObject.SetActive(!isFull);
            _extendButton.gameObject.SetActive(!isFull);
        }

        /// <summary>
        /// The cost is shown as a plain integer with no formatting.
        /// </summary>
        public void Refresh(string header, string description, int cost)
        {
            _header.text = header;
            _description.text = description;
            _cost.text = cost.ToString();
        }

        /// <summary>
        /// activeSelf ignores parents, so this can return true while an inactive parent keeps the
        /// popup hidden.
        /// </summary>
        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public override void Unlisten()
        {
            _okButton.Unlisten();
            _cancelButton.Unlisten();
            _extendButton.Unlisten();
        }
    }
}
