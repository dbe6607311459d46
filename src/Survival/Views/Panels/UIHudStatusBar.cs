/*
 * Drives the HUD status bar. Refresh turns a PlayerStatus into a health-bar width and thirst and
 * hunger widgets, and a health drop plays a one-second "Move" animator flag through a coroutine.
 * Listen wires the hunger and thirst restore buttons and the experience panel; Unlisten undoes it
 * and stops the animation. Level, experience fill and restore-button visibility or shaking are set
 * directly by callers.
 */
namespace Survival.Views.Panels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Acme.Gui.Abstractions;
    using Models;
    using Survival.Widgets.UI.Button;
    using UnityEngine;
    using UnityEngine.UI;
    using Survival.Views.UIPanels;
    using Survival.Widgets.Enums;
    using System.Linq;
    using DG.Tweening;

    public partial class UIHudStatusBar : AbstractPanel 
    {
        #region INSPECTOR
        [SerializeField] private Image _expirience;    
        [SerializeField] private RectTransform _health;
        [SerializeField] private Animator _healthAnim;
        [SerializeField] private Text _level;
        [SerializeField] private UISimpleButton _restoreHunger;
        [SerializeField] private UISimpleButton _restoreThirst;
        [SerializeField] private UIStatus[] _uiStatus;
        [SerializeField] private UIExpiriencePanel _expiriencePanel;
        #endregion

        private Dictionary<RestoringType, UISimpleButton> _buttons;
        private Coroutine _routine;

        public UIHudStatusBar() 
        {
        }

        private void Awake()
        {
            // The inspector width is taken as full health, and every later width is a fraction of
            // it, so the bar must be full-sized when Awake runs.
            this._healthSize = this._health.sizeDelta.x;
            this._buttons = new Dictionary<RestoringType, UISimpleButton>()
            {
                {RestoringType.Hunger, this._restoreHunger},
                {RestoringType.Thirst, this._restoreThirst},
            };
            this.ShowStatus("Thirst");
            this.ShowStatus("Hunger");
        }

        public void Refresh(PlayerStatus status)
        {
            // Health is divided by 100, so with a 200-wide bar a health of 50 gives width 100.
            this.SetHealth(status.Health.Value / 100f);
            this.SetStatus(status.Thirst);
            this.SetStatus(status.Hunger);
        }


        private float _healthSize;

        private void SetHealth(float value)
        {
            float health = this._healthSize * value;

            // Only a decrease plays the animation. The previous routine is stopped so its
            // one-second timer can't clear the flag early for the new drop.
            if (health < this._health.sizeDelta.x)
            {
                if (this._routine != null)
                {
                    this.StopCoroutine(this._routine);
                }
                this._routine = StartCoroutine(this.HealthDown());
            }

            this._health.sizeDelta = new Vector2(health, this._health.sizeDelta.y);
        }

        private IEnumerator HealthDown()
        {
            this._healthAnim.SetBool("Move", true);
            yield return new WaitForSeconds(1f);
            this._healthAnim.SetBool("Move", false);
            this._routine = null;
        }

        private void SetStatus(Status status)
        {
            // SingleOrDefault throws if two widgets share a uid. It returns null when none match,
            // so statuses without a widget are ignored.
            UIStatus uiStatus = this._uiStatus.SingleOrDefault(f => f.Uid == status.Uid);

            if (uiStatus != null)
            {
                // The normalized value becomes a whole percent by truncation, so 0.456 shows as
                // 45.
                uiStatus.SetValue((int)(status.Normalized() * 100), status.CurrentColor());
            }
        }

        /// <summary>
        /// Each button's callback passes its restoring type together with the button itself, so the
        /// handler can animate or lock that button.
        /// </summary>
        public void Listen(Action<RestoringType, UISimpleButton> onButton)
        {
            this._restoreHunger.Listen(() => onButton.Invoke(RestoringType.Hunger, this._restoreHunger));
            this._restoreThirst.Listen(() => onButton.Invoke(RestoringType.Thirst, this._restoreThirst));

            this._expiriencePanel.Listen();
        }

        public override void Unlisten()
        {
            this._restoreHunger.Unlisten();
            this._restoreThirst.Unlisten();
            // Stops a pending routine and clears the flag, so the animator isn't left in the Move
            // state after unlistening.
            if (this._routine != null)
            {
                this.StopCoroutine(this._routine);
            }            
            this._healthAnim.SetBool("Move", false);
            this._expiriencePanel.Unlisten();

            Debug.Log("[HealthBar] <color=red> Unlisten</color>");
        }

        public void HungerRestoringActive(bool active)
        {
            // SetActive is called only when the state actually changes.
            if (this._restoreHunger.gameObject.activeSelf != active)
            {
                this._restoreHunger.gameObject.SetActive(active);                
            }
        }
        public void ThirstRestoringActive(bool active)
        {
            if (this._restoreThirst.gameObject.activeSelf != active)
            {
                this._restoreThirst.gameObject.SetActive(active);                
            }
        }

        public void ThirstRestoringLocked()
        {
            // DOKill(true) completes any running shake before a new 2-second shake starts
            // (strength 10, vibrato 10), so the shakes don't stack.
            this._restoreThirst.transform.DOKill(true);
            this._restoreThirst.transform.DOShakePosition(2, 10, 10);
        }
        public void HungerRestoringLocked()
        {
            this._restoreHunger.transform.DOKill(true);
            this._restoreHunger.transform.DOShakePosition(2, 10, 10);
        }

        public void ShowExpirience(string amount)
        {
            this._expiriencePanel.Show(amount);
        }

        public void SetLevel(int level)
        {
            this._level.text = level.ToString();
        }

        public void SetProgress(float value)
        {
            this._expirience.fillAmount = value;
        }
        /// <summary>
        /// Unknown uids are ignored; Awake uses this to show the Thirst and Hunger widgets.
        /// </summary>
        public void ShowStatus(string uid)
        {
            UIStatus status = this._uiStatus.SingleOrDefault(f => f.Uid == uid); 

            if(status == null) return;
            
            status.Show();
        }
        public void HideStatus(string uid)
        {
            UIStatus status = this._uiStatus.SingleOrDefault(f => f.Uid == uid); 

            if(status == null) return;

            status.Hide();
        }

    }
}
