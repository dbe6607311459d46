/*
 * Wraps a slider-based health bar widget that can be shown, hidden, moved in screen space and
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DamageSystem.HealthBar
{
    public partial class UIHealthBarPanel : MonoBehaviour
    {
        [SerializeField] private Slider _slider;

        private bool _isShow;

        public bool AvailableToShow { get; set; }

        public void SetNormalizedValue(float value) => _slider.value = value;

        public void Show(bool cond)
        {
            if (_isShow == cond) return;
            gameObject.SetActive(cond);
            _isShow = cond;
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void Destroy()
        {
            // Unity's overloaded null checks are false once the object is destroyed, so a second
            // call does nothing.
            if (this != null && gameObject != null)
                Object.Destroy(gameObject);
        }
    }
}
