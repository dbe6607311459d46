/*
 * Scales raw damage amounts before passing them to a full-screen damage effect and to a
 * directional zone effect.
 */
namespace Survival.Views.Panels
{
    using Acme.Gui.Abstractions;
    using Survival.Views.DamageViews;
    using UnityEngine;

    public partial class UIHudDamagePanel : AbstractPanel 
    {
        [SerializeField] private DamageScreenView _damageScreen;
        [SerializeField] private ZoneDamageView _zoneDamage;

        public UIHudDamagePanel()
        {
        }

        public void OnDamage(int amount)
        {
            // Screen intensity is the amount divided by 6, so 12 damage gives 2; the zone effect
            // divides by 8, so 12 gives 1.5.
            this._damageScreen.Act(amount / 6f);
        }

        public void OnDamageZone(int amount, Vector3 damage)
        {
            this._zoneDamage.Act(amount / 8f, damage);
        }
    }
}
