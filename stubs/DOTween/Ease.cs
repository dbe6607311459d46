// Stand-in for DOTween (DG.Tweening.Ease): the easing curves that src names, plus DOTween's default OutQuad.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// This enum has far fewer curves than DOTween's Ease, which also begins with Unset, so these
    /// members' numeric values differ from the library's.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InExpo,
        OutExpo,
        InBack,
        OutBack
    }

    internal static class EaseCurves
    {
        private const float BackOvershoot = 1.70158f;

        /// <summary>Eased progress for linear progress t (0..1); exactly 0 and 1 at the ends.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack: return (t - 1f) * (t - 1f) * ((BackOvershoot + 1f) * (t - 1f) + BackOvershoot) + 1f;
                default: return t;
            }
        }
    }
}
