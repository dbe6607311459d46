using InteractableInterface.StandartView;
using Other.UISupport;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Markers
{
    // One marker on the HUD (UIHudMarkerView makes one a Marker): its icon on a rhomb, their colours, an arrow
    // for the tutorial; it is tapped through its UISimpleButton and selected through its InteractableComponentMarker.
    [RequireComponent(typeof(UISimpleButton))]
    [RequireComponent(typeof(InteractableComponentMarker))]
    public class UIMarkerPanel : MonoBehaviour
    {
        [SerializeField] private float _size = 100f;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _romb;
        [SerializeField] private GameObject _arrow;

        public float Size => _size;

        public void SetIcon(string icon)
        {
            _icon.SetSprite(icon);
        }

        public void SetRomb(string romb)
        {
            _romb.SetSprite(romb);
        }

        public void SetColor(Color iconColor, Color circleColor)
        {
            _icon.color = iconColor;
            _romb.color = circleColor;
        }

        public void CreateArrow(Vector3 position)
        {
            _arrow.SetActive(true);
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void Scale(float scale)
        {
            transform.localScale = Vector3.one * scale;
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Object.Destroy(gameObject);
        }
    }
}
