/*
 * Item window with a title, two text lines, an icon and the quantity of the selected cell. Its
 * remove button removes the selection through the selection manager and closes the window. Closing
 * runs the optional callback after the base hide.
 */
using System;
using Containers.Models;
using Things.Models;
using UnityEngine;

namespace InteractableDescription.Views
{
    public partial class ItemDescription : BaseDescription
    {
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonRemove;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonClose;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonFind;
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private TMPro.TextMeshProUGUI _text1;
        [SerializeField] private TMPro.TextMeshProUGUI _text2;
        [SerializeField] private TMPro.TextMeshProUGUI _count;
        [SerializeField] private UnityEngine.UI.Image _icon;

        [Zenject.Inject] private Survival.Controllers.SelectionManager _selectionManager;

        public override InteractableDescription.Enums.DescriptionType Type =>
            InteractableDescription.Enums.DescriptionType.Item;

        private void Start()
        {
            // Wired once in Start; the close button uses the overridden Hide, so the callback
            // runs.
            _buttonRemove.Listen(Remove);
            _buttonClose.Listen(Hide);
            _buttonFind.Listen(Find);
        }

        /// <summary>
        /// Removes the selected cell's content through the selection manager, then closes.
        /// </summary>
        private void Remove()
        {
            _selectionManager.OnRemove();
            Hide();
        }

        private void Find()
        {
            Debug.Log("<color=red>Метод Find еще не определен!");
        }

        /// <summary>
        /// The quantity is read from the selection manager's Selected cell, not from the arguments.
        /// Active then starts the base five-second timeout.
        /// </summary>
        public void Init(string title, string text1, string text2, string icon, RectTransform target,
            Action onHide = null, bool moveable = false)
        {
            _title.text = title;
            _text1.text = text1;
            _text2.text = text2;
            Other.UISupport.UISupport.SetSprite(_icon, icon);
            _onHide = onHide;
            _target = target.position;
            _moveable = moveable;

            UpdateCount();
            Active();
        }

        /// <summary>
        /// Writes the quantity as plain digits, so 3 becomes "3".
        /// </summary>
        private void UpdateCount()
        {
            var cell = _selectionManager.Selected;
            _count.text = cell.Quantity.ToString();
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
