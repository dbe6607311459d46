/*
 * Pulses a map selection circle by scaling it from _scale to 1 in a repeating loop, restarted on
 * each enable.
 */
using DG.Tweening;
using UnityEngine;

namespace Survival.Widgets
{
    public partial class MapSelectionCircle : MonoBehaviour
    {
        [SerializeField] private float _scale;
        [SerializeField] private float _duration;
        [SerializeField] private Ease _animation;

        public void OnEnable()
        {
            // Killing first stops any loop left over from a previous enable.
            transform.DOKill();         
            transform.localScale = new Vector3(_scale, _scale, _scale);
            transform.DOScale(1.0f, _duration).SetEase(_animation).SetLoops(9999);
        }
    }
}
