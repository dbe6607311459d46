/*
 * A simple button that switches the sprite on its required Image between an active sprite and an
 * inactive one.
 */
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
    [RequireComponent(typeof(Image))]
    public partial class UISimpleInteractableButton : UISimpleButton
    {
        [SerializeField] private Sprite mActiveSprite;
        [SerializeField] private Sprite mDeactiveSprite;

        public UISimpleInteractableButton()
        {
            
        }

        public void SetSpriteActive()
        {
            // The Image is looked up on every call instead of being cached, and RequireComponent
            // keeps one present.
            GetComponent<Image>().sprite = mActiveSprite;
        }

        public void SetSpriteDeactive()
        {
            GetComponent<Image>().sprite = mDeactiveSprite;
        }
    }
}
