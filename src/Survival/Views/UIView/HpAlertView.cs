/*
 * Alert window that shows a count through SetHp. Its close button also feeds the base window's
 * close handling, and an inventory button has its own callback.
 */
using Acme.Gui.Abstractions;
using Survival.Widgets.UI.Button;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.UIView
{
    public partial class UIHpAlertView : AbstractWindowPrefab
    {
        [SerializeField] private Text _hpText;
        [SerializeField] private UISimpleButton _close;
        [SerializeField] private UISimpleButton _inventory;

        public void Listen(Action onClose, Action onInventory)
        {
            _close.Listen(onClose);
            ListenClose(onClose);
            _inventory.Listen(onInventory);
        }

        public override void Unlisten()
        {
            _close.Unlisten();
            _inventory.Unlisten();
        }

        public void SetHp(int count)
        {
            _hpText.text = count.ToString();
        }
    }
}
