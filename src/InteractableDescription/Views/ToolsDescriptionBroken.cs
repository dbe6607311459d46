/*
 * Description panel for a broken tool, with title, text, level, distance, durability, an icon, and
 * close and repair buttons. Init fills the fields and stores the hide callback, the target
 * position and the moveable flag, then calls Active to show the panel. Hide runs the base hide
 * before the callback.
 */
using System;
using Other.UISupport;
using UnityEngine;

namespace InteractableDescription.Views {
    public partial class ToolsDescriptionBroken : BaseDescription {
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonClose;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonRepair;
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private TMPro.TextMeshProUGUI _text;
        [SerializeField] private TMPro.TextMeshProUGUI _level;
        [SerializeField] private TMPro.TextMeshProUGUI _distance;
        [SerializeField] private TMPro.TextMeshProUGUI _durability;
        [SerializeField] private UnityEngine.UI.Image _icon;

        public override Enums.DescriptionType Type => Enums.DescriptionType.Food;

        private void Start() {
            // Buttons are wired in Start, so clicks are handled only after the component has
            // started.
            _buttonClose.Listen(Hide);
            _buttonRepair.Listen(Use);
        }

        private void Use() {
            Debug.Log("<color=red>Метод Use еще не описан</color>");
        }

        public void Init( string title, string text, string icon, string level, string distance, string durability, RectTransform target, Action onHide = null, bool moveable = false ) {

            _title.text = title;
            _text.text = text;
            _level.text = level;
            _distance.text = distance;
            _durability.text = durability;

            // The icon is given as a string and resolved to a sprite by the support helper.
            UISupport.SetSprite(_icon,icon);

            _onHide = onHide;
            // Copies the target's world position at this moment, so later moves of the target are
            // not followed.
            _target = target.position;
            _moveable = moveable;

            Active();
        }

        public override void Hide()
        {
            base.Hide();
            _onHide?.Invoke(); 
        }
    }
}
