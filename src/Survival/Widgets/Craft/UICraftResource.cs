/*
 * Shows one crafting ingredient as an icon and an owned/required label, flagging a shortfall.
 */
using Acme.Helpers;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Widgets.Craft
{
    public partial class UICraftResource : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _label;

        public void Deactivate()
        {
            GameObjectHelpers.Deactivate(gameObject);
        }

        public void Set(string sprite, int require, int total)
        {
            GameObjectHelpers.Activate(gameObject);

            _icon.SetSprite(sprite);

            // Shortfall case: require 5 and total 3 give a red "3" in "3/5" and an icon at 70%
            // opacity.
            if(require > total)
            {
                _icon.color = new Color(1.0f, 1.0f, 1.0f, 0.7f); 
                _label.text = $"<color=#ff0000ff>{total}</color>/{require}";
            }
            else
            {
                _icon.color = Color.white;
                _label.text = $"{total}/{require}";
            }
        }

        public void ShowEmpty()
        {
            // Hides the icon through its alpha and clears the label, but does not activate the
            // object.
            _icon.color = new Color(1.0f, 1.0f, 1.0f, 0.0f); 
            _label.text = string.Empty;
        }
    }
}
