/*
 * Map panel that owns the camera touchpad and a zoom-out button. Init must run before Listen,
 * since it supplies the player and the UITouchpad that scrolling uses. Scrolling and the button
 * are toggled together: enabling scroll hides the button, and disabling scroll stops any pan and
 * shows it.
 */
using System.Threading;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Joys;
using Acme.Localization.Controllers;
using Survival.Widgets.UI.Button;
using Survival.Widgets.UI.Controll;
using UnityEngine;
using UnityEngine.UI;
using Timer = System.Timers.Timer;
using Vector3 = UnityEngine.Vector3;

namespace Survival.Map
{
    public partial class CameraPanel : AbstractPanel
    {
        [SerializeField] private UISimpleButton _zoomOutButton;

        public UITouchpad PanView { get; private set; }

        private System.Collections.Generic.List<LocationView> _locations;

        private LocalizationManager _localization;
        private bool _isPlaying;
        private JoysPlayer _player;
        

        private void Start()
        {
            // As the first sibling this panel is drawn beneath its sibling UI elements, so they
            // overlay it.
            transform.SetAsFirstSibling();
        }

        public void Init(JoysPlayer player)
        {
            _player = player;
            PanView = GetComponent<UITouchpad>();
        }
        
        public void Listen( System.Action onZoomOut)
        {
            _zoomOutButton.Listen(onZoomOut);
            EnableScroll();
        }

        public override void Unlisten()
        {
            _zoomOutButton.Unlisten();
            DisableScroll();
        }

        public void EnableScroll()
        {
            PanView.Listen(_player);
            ActiveZoomButton(false);
        }

        public void DisableScroll()
        {
            PanView.StopMove();
            PanView.Unlisten();
            ActiveZoomButton(true);
        }

        
        public void ActiveZoomButton(bool active)
        {
            _zoomOutButton.gameObject.SetActive(active);
        }
    }
}
