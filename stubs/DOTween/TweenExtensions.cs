// Stand-in for DOTween (DG.Tweening.TweenSettingsExtensions, TweenExtensions): settings that return the tween, sequence building, Kill and IsActive.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>Loops restart from the start values; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // Loops always restart in this stub; DOTween's SetLoops also takes a LoopType (Yoyo,
            // Incremental).
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>True: the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete, it first jumps to its end and calls OnComplete.
        /// A null tween is ignored, as DOTween does.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);

        public static bool IsActive(this Tween t) => t != null && t.active;
    }
}
