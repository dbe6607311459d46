/*
 * A popup with close, cancel and ok buttons. It pauses the game in Listen and resumes it in
 * Unlisten, so the two calls must be paired. The buttons are protected and Listen is virtual, so
 * subclasses can bind them differently.
 */
using System;
using Acme.Gui;
using Acme.Gui.Abstractions;
using Installers;
using Survival.Widgets.UI.Button;
using Zenject;
using Object = UnityEngine.Object;

namespace Survival.Views.UIView
{

    public class UIPopupWindow2Buttons : AbstractWindowPrefab
    {
        [Inject] private Pause _pause;
        [UnityEngine.SerializeField] protected UISimpleButton _close, _cancel, _ok;
        
        private void Start()
        {
            // If the scene has no HUD controller, the popup stays where it was created.
            UIHudController hud = Object.FindObjectOfType<UIHudController>();
            if (hud != null)
            {
                transform.parent = hud.transform;
            }
        }
        public virtual void Listen(
            Action onClose, Action onCancel, Action onOk)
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
