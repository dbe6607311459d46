/*
 * Confirmation popup with close, cancel and ok buttons that pauses the game while it is listened.
 * Listen fires the injected pause signal with true and Unlisten fires it with false, so the two
 * calls need to come in pairs. Start moves the popup under the scene's HUD controller transform.
 */
using System;
using Acme.Gui.Abstractions;
using Installers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.UIView
{
    public partial class UIBackToRaftPopup : AbstractWindowPrefab
    {
        [Inject] private Pause _pause;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _close;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _cancel;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _ok;

        private void Start()
        {
            transform.parent = FindObjectOfType<Acme.Gui.UIHudController>().transform;
        }

        public void Listen(Action onClose, Action onCancel, Action onOk)
        {
            _pause.Fire(true);
            
            _close.Listen(onClose);
            ListenClose(onClose);
            _cancel.Listen(onCancel);
            _ok.Listen(onOk);
        }

        public override void Unlisten()
        {
            _pause.Fire(false);
            
            _close.Unlisten();
            _cancel.Unlisten();
            _ok.Unlisten();
        }
    }
}
