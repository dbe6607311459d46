/*
 * A confirmation popup with close and ok buttons. It pauses the game while its buttons are bound
 * and resumes it when they are released, so Listen and Unlisten must be called in pairs. At start
 * it moves itself under the transform of the scene's HUD controller.
 */
using Acme.Gui;
using Acme.Gui.Abstractions;
using Installers;
using Survival.Widgets.UI.Button;
using Zenject;

namespace DefaultNamespace.Survival.Islands.Windows.View
{
    public class UIPopupWindow1Button : AbstractWindowPrefab
    {
        [Inject] private Pause _pause;
        [UnityEngine.SerializeField] private UISimpleButton _close, _ok;
        
        private void Start()
        {
             transform.parent =  UnityEngine.Object.FindObjectOfType<UIHudController>().transform;
        }
        
        /// <summary>
        /// Either button may be left unassigned; the null checks then skip it. The close callback
        /// is also handed to the base ListenClose.
        /// </summary>
        public void Listen(System.Action onClose, System.Action onOk)
        {
            _pause.Fire(true);
            if (_close != null)
            {
                _close.Listen(onClose);
                ListenClose(onClose);
            }

            if (_ok != null)
            {
                _ok.Listen(onOk);
            }
        }

        public override void Unlisten()
        {
            _pause.Fire(false);
            if (_close != null)
                _close.Unlisten();
    
            if (_ok != null)
                _ok.Unlisten();
        }
    }
}
