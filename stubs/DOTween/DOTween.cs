// Stand-in for DOTween (DG.Tweening.DOTween, DOVirtual): creates tweens and plays them on the frames EngineLoop runs.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static int _lastFrame;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Register(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Mathf.LerpUnclamped));

        public static Sequence Sequence() => Register(new Sequence());

        /// <summary>Kills every playing tween whose target is this object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = 0;
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.active || !Equals(tween.target, targetOrId)) continue;
                tween.DoKill(complete);
                killed++;
            }
            return killed;
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            var count = 0;
            foreach (var tween in Tweens)
            {
                if (!tween.active || !Equals(tween.target, target)) continue;
                action(tween);
                count++;
            }
            return count;
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            // EngineLoop.Reset forgets its hooks and restarts the frame count: the tweens of the old run go with them.
            if (Time.frameCount < _lastFrame) Tweens.Clear();
            _lastFrame = Time.frameCount;
            // In this stub, tweens move only when EngineLoop raises OnUpdate. DOTween drives them
            // from its own component's update. Removing before adding keeps a single subscription.
            EngineLoop.OnUpdate -= Update;
            EngineLoop.OnUpdate += Update;
            Tweens.Add(tween);
            return tween;
        }

        internal static void Unregister(Tween tween) => Tweens.Remove(tween);

        private static void Update()
        {
            _lastFrame = Time.frameCount;
            foreach (var tween in Tweens.ToArray())
            {
                // A tween made during this frame starts moving on the next one.
                if (!tween.active || !tween.playing || tween.createdFrame == Time.frameCount) continue;
                if (tween.TargetDestroyed)
                {
                    tween.active = false; // safe mode: killed quietly
                    continue;
                }
                try
                {
                    tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    tween.active = false; // safe mode: a tween that throws is killed and the error logged
                    EngineLoop.Exceptions.Add(e);
                    Debug.LogException(e);
                }
            }
            Tweens.RemoveAll(t => !t.active);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(ignoreTimeScale);
    }
}
