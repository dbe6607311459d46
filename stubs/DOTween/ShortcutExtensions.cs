// Stand-in for DOTween (DG.Tweening.ShortcutExtensions and the UI module): the DO… shortcuts src calls on transforms, graphics and materials.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum AxisConstraint
    {
        None = 0
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored by these position tweens, while DOTween rounds the
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.localPosition.z, z => target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, z), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Make(target, () => target.rotation, r => target.rotation = r, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);

        /// <summary>Turns the transform to face a point (the direction is taken when the tween is made).</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var direction = towards - target.position;
            var end = direction == Vector3.zero ? target.rotation : Quaternion.LookRotation(direction, up ?? Vector3.up);
            return Make(target, () => target.rotation, r => target.rotation = r, end, duration, Quaternion.SlerpUnclamped);
        }

        /// <summary>Shakes the local position around where it is, fading out, and ends back there.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // The randomness and snapping arguments are ignored: the stub circles the X/Y offset
            // at a steady pace, where DOTween shakes in random directions.
            var start = target.localPosition;
            return Make(target, () => 0f, progress =>
            {
                var angle = progress * vibrato * 2f * Mathf.PI;
                var amplitude = progress >= 1f ? 0f : strength * (fadeOut ? 1f - progress : 1f);
                target.localPosition = start + new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * amplitude;
            }, 1f, duration, Mathf.LerpUnclamped).SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Make(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);

        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            Make(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// includeDelay is ignored here, so the delay is always rewound too, while DOTween leaves
        /// it played when this is false.
        /// </summary>
        public static int DORewind(this Component target, bool includeDelay = true) => DOTween.ForTarget(target, t => t.Rewind());

        public static int DOPause(this Component target) => DOTween.ForTarget(target, t => t.playing = false);

        public static int DOPlay(this Component target) => DOTween.ForTarget(target, t => t.playing = true);

        public static int DOTogglePause(this Component target) => DOTween.ForTarget(target, t => t.playing = !t.playing);

        private static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) =>
            DOTween.Register(new TweenerCore<T, T, NoOptions>(getter, setter, endValue, duration, lerp)).SetTarget(target);
    }
}
