using DG.Tweening;
using UnityEngine;

namespace Survival.Views.DamageViews
{
    // The red flash over the whole HUD when the player is hurt: Act shows it at the given strength (0..1), then it fades.
    public class DamageScreenView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvas;
        [SerializeField] private float _fade = 0.6f;

        public float Strength => _canvas.alpha;

        public void Act(float strength)
        {
            _canvas.DOKill();
            _canvas.alpha = Mathf.Clamp01(Mathf.Max(_canvas.alpha, strength));
            DOTween.To(() => _canvas.alpha, x => _canvas.alpha = x, 0f, _fade).SetTarget(_canvas);
        }
    }
}
