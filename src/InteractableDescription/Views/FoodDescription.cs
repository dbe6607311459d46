/*
 * Food window that shows a thing's name, text and icon, plus one status line each for the hunger,
 * thirst and health effects of the selected cell. The use and remove buttons forward to the
 * selection manager and then close the window, which runs the hide callback. Tick is overridden to
 * do nothing, so this window never hides on the base timeout.
 */
using System;
using Containers.Models;
using InteractableDescription.Enums;
using Other.UISupport;
using UnityEngine;

namespace InteractableDescription.Views
{
    public partial class FoodDescription : BaseDescription
    {
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonClose;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonUse;
        [SerializeField] private Survival.Widgets.UI.Button.UISimpleButton _buttonRemove;
        [SerializeField] private TMPro.TextMeshProUGUI _title;
        [SerializeField] private TMPro.TextMeshProUGUI _text;
        [SerializeField] private UnityEngine.UI.Image _icon;
        [SerializeField] private FoodDescriptionStatus _hungerStatus;
        [SerializeField] private FoodDescriptionStatus _thirstStatus;
        [SerializeField] private FoodDescriptionStatus _healthStatus;

        [Zenject.Inject] private Survival.Controllers.SelectionManager _selectionManager;

        public override DescriptionType Type => DescriptionType.Food;

        /// <summary>
        /// The close button uses the overridden Hide below, so closing also runs the callback.
        /// </summary>
        private void Start()
        {
            _buttonClose.Listen(Hide);
            _buttonUse.Listen(Use);
            _buttonRemove.Listen(Remove);
        }

        /// <summary>
        /// Consumes the selected thing through the selection manager, then closes.
        /// </summary>
        private void Use()
        {
            _selectionManager.OnConsume();
            Hide();
        }

        private void Remove()
        {
            _selectionManager.OnRemove();
            Hide();
        }

        /// <summary>
        /// Each of the three consume effects is checked on its own against its line.
        /// </summary>
        private void ShowStatuses(Cell cell)
        {
            CheckStatus(cell.Thing.OnConsume.Hunger, _hungerStatus);
            CheckStatus(cell.Thing.OnConsume.Thirst, _thirstStatus);
            CheckStatus(cell.Thing.OnConsume.Health, _healthStatus);
        }

        /// <summary>
        /// A zero effect hides its line; any other effect shows it with its signed amount, so 5
        /// shows "+5" and -2 shows "-2".
        /// </summary>
        private void CheckStatus(int onConsume, FoodDescriptionStatus status)
        {
            if (onConsume != 0)
            {
                status.Show(true);
                status.SetText(onConsume);
            }
            else
            {
                status.Show(false);
            }
        }

        /// <summary>
        /// The statuses come from the selection manager's Selected cell, not from any argument, so
        /// they describe whatever is selected when this runs.
        /// </summary>
        public void Init(string title, string text, string icon, RectTransform target, Action onHide = null,
            bool moveable = false)
        {
            _title.text = title;
            _text.text = text;
            UISupport.SetSprite(_icon, icon);
            _onHide = onHide;
            _target = target.position;
            _moveable = moveable;

            Active();
            ShowStatuses(_selectionManager.Selected);
        }

        /// <summary>
        /// Empty override: this window is not hidden automatically after five seconds.
        /// </summary>
        protected override void Tick()
        {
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
