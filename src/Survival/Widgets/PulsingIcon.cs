/*
 * Briefly scales a sprite up (Pulse) or down (UnPulse) and then back to 1, one pulse at a time.
 * Both share the _playing flag, so a call during any running pulse is ignored until the second
 * half completes or Kill resets the flag.
 */
using UnityEngine;

using DG.Tweening;

namespace Survival.Widgets
{
    public partial class PulsingIcon : MonoBehaviour
    {
        [SerializeField] private Transform _sprite;

        private bool _playing;
        private float _duration;
        private Tween _tween;

        public void Pulse(float value)
        {
            if(_playing == true)
            {
                return;
            }

            _playing = true;
            // The duration has a 0.25 s floor and is split into halves; e.g. 0.1 becomes 0.125 s
            // out and 0.125 s back.
            _duration = Mathf.Max(0.25f, value);

            _tween = DOTween.Sequence()
                .Append(_sprite.DOScale(1.2f, _duration/2).SetEase(Ease.InExpo))
                .Append(_sprite.DOScale(1.0f, _duration/2).SetEase(Ease.OutExpo).OnComplete(Reset));
        }

        public void UnPulse(float value)
        {
             if(_playing == true)
            {
                return;
            }

            _playing = true;
            _duration = Mathf.Max(0.25f, value);

            _tween = DOTween.Sequence()
                .Append(_sprite.DOScale(0.9f, _duration/2).SetEase(Ease.InExpo))
                .Append(_sprite.DOScale(1.0f, _duration/2).SetEase(Ease.OutExpo).OnComplete(Reset));
        }

        public void Kill()
        {
            // After the kill, the scale stays wherever the tween left it.
            _tween.Kill();
            Reset();
        }

        public void Reset()
        {
            _playing = false;
        }
    }
}
