/*
 * Quest window with a title and link-aware text. It is parented under the quest panel instead of
 * the HUD and runs an optional callback after hiding.
 */
using System;
using Survival.Views;
using UnityEngine;

namespace InteractableDescription.Views
{
    public partial class QuestDescription : BaseDescription
    {
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private InteractableDescription.Component.LinkComponent _text;

        /// <summary>The lines of the quest's steps, in order.</summary>
        public InteractableDescription.Views.Helpers.QuestStep[] Steps = new InteractableDescription.Views.Helpers.QuestStep[0];

        /// <summary>
        /// Starts with a no-op callback; Init replaces it with its argument, which may be null.
        /// </summary>
        public QuestDescription()
        {
            _onHide = () => { /*ignored*/ };
        }

        public override InteractableDescription.Enums.DescriptionType Type =>
            InteractableDescription.Enums.DescriptionType.Quest;

        /// <summary>
        /// Replaces the base parenting that runs from Awake, so a UIHudQuestPanel must exist in the
        /// scene at that point.
        /// </summary>
        protected override void SetTransform()
        {
            transform.SetParent(FindObjectOfType<UIHudQuestPanel>().transform, false);
        }
        
        /// <summary>
        /// Stores the target's world position; Active starts the base five-second timeout.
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
