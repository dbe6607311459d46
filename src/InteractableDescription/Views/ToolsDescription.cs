/*
 * Tool window with a title, text, level, distance, durability and icon, with a close button and an
 * upgrade button. Hiding runs the optional callback after the base hide.
 */
using System;
using Containers.Models;
using UnityEngine;

namespace InteractableDescription.Views
{
    public partial class ToolsDescription : BaseDescription
    {
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonClose;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonUpgrade;
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private TMPro.TextMeshProUGUI _text;
        [SerializeField] private TMPro.TextMeshProUGUI _level;
        [SerializeField] private TMPro.TextMeshProUGUI _distance;
        [SerializeField] private TMPro.TextMeshProUGUI _durability;
        [SerializeField] private UnityEngine.UI.Image _icon;

        [Zenject.Inject] private Survival.Controllers.SelectionManager _selectionManager;

        public override InteractableDescription.Enums.DescriptionType Type =>
            InteractableDescription.Enums.DescriptionType.Food;

        private void Start()
        {
            // The close button uses the overridden Hide, so closing also runs the callback.
            _buttonClose.Listen(Hide);
            _buttonUpgrade.Listen(Use);
        }

        private void Use()
        {
            Debug.Log("<color=red>Улучшение предметов еще не описано!</color>");
        }

        private void UpdateCount()
        {
            var cell = _selectionManager.Selected;
        }

        private void Remove()
        {
            _selectionManager.OnRemove();
            Hide();
        }

        /// <summary>
        /// Every text and the icon come from the arguments. Active then starts the base five-second
        /// timeout, so the window hides itself unless it is renewed or closed first.
        /// </summary>
        public void Init(string title, string text, string icon, string level, string distance, string durability, 
            RectTransform target, Action onHide = null, bool moveable = false)
        {
            _title.text = title;
            _text.text = text;
            _durability.text = durability;
            _level.text = level;
            _distance.text = distance;
            Other.UISupport.UISupport.SetSprite(_icon, icon);
            _onHide = onHide;
            _target = target.position;
            _moveable = moveable;

            UpdateCount();
            Active();
        }

        /// <summary>
        /// Runs the base hide first, which deactivates the window, then the callback if one was
        /// passed.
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
