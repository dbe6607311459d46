/*
 * Player summary with a belt grid and a dublon counter alongside the equipment grid. SetEquipment
 * and SetBelt feed the two drag container displays. Listen wires each grid with its own click and
 * drag callbacks but hands both the same drag item instance, and Refresh redraws both. Set writes
 * the stats, with health driving a slider.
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
    public partial class UIInventoryInfoPanelNEW : AbstractPanel
    {
        #region Fields

        [SerializeField] private Text _playerName = null;
        [SerializeField] private Text _level = null;
        [SerializeField] private Slider _health = null;
        [SerializeField] private Text _healthAmount = null;
        [SerializeField] private Text _bleed = null;
        [SerializeField] private Text _hunger = null;
        [SerializeField] private Text _thirst = null;
        [SerializeField] private Text _dublons = null;

        [SerializeField] private Animator _hungerAnimator = null;
        [SerializeField] private Animator _thirstAnimator = null;

        [SerializeField] private UIDragContainerDisplay _items = null;
        [SerializeField] private UIDragContainerDisplay _belt = null;

        #endregion

        public void SetEquipment(IStorage storage)
        {
            _items.Initialize(storage);
        }

        public void SetBelt(IStorage storage)
        {
            _belt.Initialize(storage);
        }

        /// <summary>
        /// The equipment and belt callbacks are kept apart, so a handler knows which grid raised
        /// the event by which delegate it is.
        /// </summary>
        public void Listen(
            Action<int, IStorage> onCell,
            Action<int, IStorage> onDrag,
            Action<int, IStorage> onBeltClick,
            Action<int, IStorage> onBeltDrag,
            UIDragItem dragItem
        )
        {
            _items.Listen(onCell, onDrag, dragItem);
            _belt.Listen(onBeltClick, onBeltDrag, dragItem);
        }

        public void SetDublon(int count)
        {
            _dublons.text = count.ToString();
        }

        /// <summary>
        /// health becomes the slider value and a truncated percentage, so 0.999 shows "99". The
        /// slider's range is set on the slider itself, so the text matches the bar only when that
        /// range is 0 to 1.
        /// </summary>
        public void Set(string playerName, int level, float health, int bleed, int hunger, int thirst)
        {
            _playerName.text = playerName;
            _level.text = level.ToString();
            _health.value = health;
            _healthAmount.text = ((int)(health * 100)).ToString();
            _bleed.text = bleed.ToString();
            _hunger.text = hunger.ToString();
            _thirst.text = thirst.ToString();
        }


        /// <summary>
        /// Both grids redraw together, so a change touching equipment and belt shows on each.
        /// </summary>
        public void Refresh()
        {
            _items.Refresh();
            _belt.Refresh();
        }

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
