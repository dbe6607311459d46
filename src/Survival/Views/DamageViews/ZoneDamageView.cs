using DG.Tweening;
using UnityEngine;

namespace Survival.Views.DamageViews
{
    // The mark at the HUD's edge on the side the damage came from: Act turns it towards the source as the main
    // camera sees it and shows it at the given strength (0..1), then it fades.
    public class ZoneDamageView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvas;
        [SerializeField] private RectTransform _arrow;
        [SerializeField] private float _fade = 0.6f;

        public void Act(float strength, Vector3 source)
        {
            var camera = Camera.main;
            if (camera != null)
            {
                var local = camera.transform.InverseTransformDirection(source - camera.transform.position);
                var angle = (float)System.Math.Atan2(local.x, local.z) * 180f / Mathf.PI;
                _arrow.localEulerAngles = new Vector3(0f, 0f, -angle);
            }

            _canvas.DOKill();
            _canvas.alpha = Mathf.Clamp01(Mathf.Max(_canvas.alpha, strength));
            DOTween.To(() => _canvas.alpha, x => _canvas.alpha = x, 0f, _fade).SetTarget(_canvas);
        }
    }
}
