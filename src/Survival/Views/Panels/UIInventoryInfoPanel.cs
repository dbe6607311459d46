/*
 * Player summary panel. Set writes name, level, health, bleed, hunger and thirst into text and
 * image widgets. The equipment grid is a drag container display: SetEquipment gives it a storage,
 * and Listen and Refresh pass straight through to it. The two animators play a consume effect on
 * request.
 */
using Acme.Gui.Abstractions;
using Containers;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.Panels
{
    public partial class UIInventoryInfoPanel : AbstractPanel
    {
        #region Fields

        [SerializeField] private Text _playerName;
        [SerializeField] private Text _level;
        [SerializeField] private Image _health;
        [SerializeField] private Text _healthAmount;
        [SerializeField] private Text _bleed;
        [SerializeField] private Text _hunger;
        [SerializeField] private Text _thirst;

        [SerializeField] private Animator _hungerAnimator;
        [SerializeField] private Animator _thirstAnimator;

        [SerializeField] private UIDragContainerDisplay _items;

        #endregion

        public void SetEquipment(IStorage storage)
        {
            _items.Initialize(storage);
        }

        public void Listen(Action<int, IStorage> onCell, Action<int, IStorage> onDrag, UIDragItem dragItem)
        {
            _items.Listen(onCell, onDrag, dragItem);
        }

        /// <summary>
        /// health is treated as a fraction: it fills the image directly and is shown as a truncated
        /// percentage. For example, 0.456 gives a fill of 0.456 and the text "45".
        /// </summary>
        public void Set(string playerName, int level, float health, int bleed, int hunger, int thirst)
        {
            _playerName.text = playerName;
            _level.text = level.ToString();
            _health.fillAmount = health;
            _healthAmount.text = ((int)(health * 100)).ToString();
            _bleed.text = bleed.ToString();
            _hunger.text = hunger.ToString();
            _thirst.text = thirst.ToString();
        }


        public void Refresh()
        {
            _items.Refresh();
        }

        /// <summary>
        /// Both animations fire the trigger "OnConsume", each on its own animator, so each animator
        /// controller needs a trigger of that name.
        /// </summary>
        public void StartHungerAnimation()
        {
            _hungerAnimator.SetTrigger("OnConsume");
        }

        public void StartThirstAnimation()
        {
            _thirstAnimator.SetTrigger("OnConsume");
        }
    }
}
