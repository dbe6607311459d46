/*
 * Plain window with a title and link-aware text at the target's world position, running an
 * optional callback after hiding.
 */
using System;
using UnityEngine;

namespace InteractableDescription.Views
{
    public partial class SimpleDescription : BaseDescription
    {
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private InteractableDescription.Component.LinkComponent _text;

        /// <summary>
        /// Starts with a no-op callback; Init replaces it with its argument, which may be null.
        /// </summary>
        public SimpleDescription()
        {
            _onHide = () => { /*ignored*/ };
        }

        public override InteractableDescription.Enums.DescriptionType Type =>
            InteractableDescription.Enums.DescriptionType.Simple;

        /// <summary>
        /// Stores the target's world position; Active starts the base five-second timeout, and
        /// tapping a link renews it.
        /// </summary>
        public void Init(string title, string text, RectTransform target, Action onHide = null, bool moveable = false)
        {
            _title.text = title;
            _text.Text = text;
            _onHide = onHide;
            _target = target.position;
            _moveable = moveable;

            Active();
        }

        /// <summary>
        /// Runs the base hide first, then the callback if one is set.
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
