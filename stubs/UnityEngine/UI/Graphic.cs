// Stand-in for Unity UI (UIBehaviour, Graphic, MaskableGraphic, Image, Text, Font): graphics keep
// their values and draw nothing.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }


        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Type m_Type;
        [SerializeField] private float m_FillAmount = 1f;

        /// <summary>
        /// A plain property, so the sprite is neither serialized nor copied by Instantiate, unlike
        /// Unity's Image.
        /// </summary>
        public Sprite sprite { get; set; }

        public Type type
        {
            get => m_Type;
            set => m_Type = value;
        }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }


    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MaxSize = 40;

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public bool resizeTextForBestFit
        {
            get => m_BestFit;
            set => m_BestFit = value;
        }

        public int resizeTextMaxSize
        {
            get => m_MaxSize;
            set => m_MaxSize = value;
        }

        public Font font { get; set; }
    }
}

namespace UnityEngine
{
    public class Font : Object
    {
        /// <summary>
        /// The size is ignored and only the name is kept, while Unity builds a usable dynamic font.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font { name = fontname };
    }
}
