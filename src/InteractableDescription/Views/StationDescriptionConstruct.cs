/*
 * Window for a station to construct, with a title, text, level and icon. The close button hides
 * it; the install button fires the backpack's back transition. Hiding runs the optional callback
 * after the base hide.
 */
using System;
using Other.UISupport;
using UnityEngine;

namespace InteractableDescription.Views
{
    public partial class StationDescriptionConstruct : BaseDescription
    {
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonClose;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonInstall;
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private TMPro.TextMeshProUGUI _text;
        [SerializeField] private TMPro.TextMeshProUGUI _level;
        [SerializeField] private UnityEngine.UI.Image _icon;

        [Zenject.Inject] private Survival.Windows.BackpackManager.Transitions _backpackTransitions;

        public override InteractableDescription.Enums.DescriptionType Type =>
            InteractableDescription.Enums.DescriptionType.Food;

        private void Start()
        {
            // The close button goes through the overridden Hide; install goes to Use, which does
            // not hide the window.
            _buttonClose.Listen(Hide);
            _buttonInstall.Listen(Use);
        }

        
        /// <summary>
        /// Fires the Back signal of the injected backpack transitions; this window stays as it is.
        /// </summary>
        private void Use()
        {
            _backpackTransitions.Back.Fire();
        }

        /// <summary>
        /// Content comes only from the arguments; Active then starts the base five-second timeout.
        /// </summary>
        public void Init(string title, string text, string icon, string level, string reicpes, 
            RectTransform target, Action onHide = null, bool moveable = false)
        {
            _title.text = title;
            _text.text = text;
            _level.text = level;
            UISupport.SetSprite(_icon, icon);
            _onHide = onHide;
            _target = target.position;
            _moveable = moveable;

            Active();
        }

        /// <summary>
        /// Runs the base hide first, then the callback if one was passed.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            if (_onHide != null)
            {
                _onHide();
            }
        }
    }
}
