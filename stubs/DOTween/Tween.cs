// Stand-in for DOTween (DG.Tweening.Tween, Tweener): a tween's timing (delay, loops, ease) and callbacks, advanced frame by frame.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        private const float Epsilon = 1e-5f;

        internal float duration;
        internal float delay;
        internal int loops = 1; // -1 loops for ever
        /// <summary>
        /// Ease is fixed at OutQuad here; DOTween takes its default from DOTween.defaultEaseType,
        /// which starts as OutQuad.
        /// </summary>
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal object target;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal float elapsed; // time played, delay included
        internal int completedLoops;
        internal int createdFrame = Time.frameCount;
        internal Sequence sequence; // set when the tween is nested in a sequence, which then drives it

        internal float FullDuration => delay + duration * (loops < 0 ? 1 : loops);

        internal bool TargetDestroyed => target is Object unityObject && unityObject == null;

        /// <summary>Moves the tween on by dt seconds: start after its delay, loop, complete.</summary>
        internal void Advance(float dt)
        {
            if (!active || completed) return;
            elapsed += dt;
            if (elapsed + Epsilon < delay) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            var position = elapsed - delay;
            if (duration <= 0f || loops >= 0 && position + Epsilon >= duration * loops)
            {
                Finish();
                return;
            }
            var loop = (int)(position / duration);
            if (loop > completedLoops)
            {
                completedLoops = loop;
                NewLoop();
            }
            Goto(position - loop * duration);
            onUpdate?.Invoke();
        }

        /// <summary>Jumps to the end: final values, OnComplete, and the tween is killed (nested ones stay with their sequence).</summary>
        internal void Finish()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            Goto(duration);
            completed = true;
            onUpdate?.Invoke();
            onComplete?.Invoke();
            if (sequence == null) DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && !completed)
            {
                Finish();
                if (!active) return;
            }
            active = false;
            onKill?.Invoke();
        }

        /// <summary>Back to the state before it started (a looping sequence replays its children).</summary>
        internal virtual void Rewind()
        {
            elapsed = 0f;
            completedLoops = 0;
            completed = false;
        }

        /// <summary>Called once, when the delay is over: tweeners read their start value here.</summary>
        internal virtual void Startup() { }

        /// <summary>Called when a loop ends and the next begins.</summary>
        internal virtual void NewLoop() { }

        /// <summary>Shows the tween at this time within one loop (0..duration).</summary>
        internal abstract void Goto(float position);
    }

    public abstract class Tweener : Tween
    {
        internal override void Goto(float position) => Apply(EaseCurves.Evaluate(ease, position / duration));

        internal override void Rewind()
        {
            if (started) Apply(0f);
            base.Rewind();
        }

        /// <summary>Sets the target's value at this eased progress (0 = start, 1 = end).</summary>
        internal abstract void Apply(float progress);
    }
}
