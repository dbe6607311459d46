/*
 * Switches one UI element between its highlight and default looks. It either swaps the image's
 * sprite or, when UseColor is set, recolours the image and the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Other
{
    [System.Serializable]
    public partial class UIElement
    {
        public Image Sprite;
        public Text Text;

        public Sprite HighlightSprite;
        public Sprite DefaultSprite;

        public bool UseColor;
        public Color HighlightColor;
        public Color DefaultColor;

        public void SetHighlight()
        {
            // The sprite path uses Sprite without checking it, while the colour path skips
            // whichever of Sprite and Text is unassigned.
            if (!UseColor) Sprite.sprite = HighlightSprite;
            else
            {
                if (Sprite) Sprite.color = HighlightColor;
                if (Text) Text.color = HighlightColor;
            }
        }

        public void SetDefault()
        {
            if (!UseColor) Sprite.sprite = DefaultSprite;
            else
            {
                if (Sprite) Sprite.color = DefaultColor;
                if (Text) Text.color = DefaultColor;
            }
        }
    }
}
