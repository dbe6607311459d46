// Stand-in for Unity (UnityEngine.Playables, UnityEngine.Timeline): a director whose time advances with the
// frames that EngineLoop runs; nothing is animated.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Playables
{
    /// <summary>
    /// While playing, a director has its Advance called on each EngineLoop update; it is taken off
    /// on pause, on stop, or once the director is destroyed. Its time grows by Time.deltaTime only
    /// while active and enabled, and its duration comes from the asset alone, so no tracks are
    /// evaluated.
    /// </summary>
    public enum PlayState { Paused, Playing }

    public enum DirectorWrapMode { Hold, Loop, None }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0d;
    }

    public class PlayableDirector : Behaviour
    {
        private bool _hooked;

        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public double time { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0d;
        public PlayState state { get; private set; }

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            playableAsset = asset;
            extrapolationMode = mode;
            time = 0d;
            Play();
        }

        public void Play()
        {
            state = PlayState.Playing;
            if (!_hooked)
            {
                EngineLoop.OnUpdate += Advance;
                _hooked = true;
            }
            played?.Invoke(this);
        }

        public void Pause()
        {
            state = PlayState.Paused;
            Unhook();
        }

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0d;
            Unhook();
            stopped?.Invoke(this);
        }

        private void Unhook()
        {
            if (_hooked) EngineLoop.OnUpdate -= Advance;
            _hooked = false;
        }

        /// <summary>One frame: time moves on; at the end Hold keeps the last time, Loop wraps, None stops.</summary>
        private void Advance()
        {
            if (this == null)
            {
                Unhook();
                return;
            }
            if (!isActiveAndEnabled) return;
            time += Time.deltaTime;
            if (time < duration) return;
            switch (extrapolationMode)
            {
                case DirectorWrapMode.Hold: time = duration; break;
                case DirectorWrapMode.Loop: time = duration > 0d ? time % duration : 0d; break;
                default: Stop(); break;
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] private double m_FixedDuration;

        /// <summary>The length in seconds (no tracks here: the asset's JSON gives it as m_FixedDuration).</summary>
        public double fixedDuration
        {
            get => m_FixedDuration;
            set => m_FixedDuration = value;
        }

        public override double duration => m_FixedDuration;
    }
}
