// Stand-in for Unity UI (layout groups, ContentSizeFitter, LayoutElement, Canvas, CanvasScaler, GraphicRaycaster,
// CanvasGroup, Mask, RectMask2D): components views hold and set; nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutGroup : UIBehaviour { }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    public class ContentSizeFitter : UIBehaviour { }

    public class LayoutElement : UIBehaviour { }

    public class CanvasScaler : UIBehaviour { }

    public class GraphicRaycaster : UIBehaviour { }

    public class Mask : UIBehaviour { }

    public class RectMask2D : UIBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }
    }
}
