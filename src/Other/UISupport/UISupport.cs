/*
 * Extension helpers for UI. They set an Image sprite from the atlas by name, hide the image when
 * no name is given, and build a DOTween tweener that animates a CanvasGroup's alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Other.UISupport
{
    public static class UISupport
    {
        public static void SetSprite(this Image sprite, string spriteName)
        {
            // A null or empty name disables the image instead of clearing its sprite. Any other
            // name re-enables it if needed and loads the sprite from the atlas.
            if (!string.IsNullOrEmpty(spriteName))
            {
                if (!sprite.enabled)
                {
                    sprite.enabled = true;
                }
                sprite.sprite = UIAtlases.GetSprite(spriteName);
            }
            else
            {
                sprite.enabled = false;
            }
        }

        public static Sprite GetSprite(string spriteName)
        {
            if (spriteName != string.Empty)
            {
                return UIAtlases.GetSprite(spriteName);
            }

            return null;
        }
        
        public static Tweener DoAlpha(this CanvasGroup target, float endValue, float duration)
        {
            // SetTarget ties the tween to the CanvasGroup, so DOTween operations by target, such
            // as killing its tweens, reach this tween.
            return DOTween.To(() => target.alpha,
                x => target.alpha = x, endValue, duration).SetTarget(target);
        }
    }
}
