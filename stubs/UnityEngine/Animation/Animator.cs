// Stand-in for Unity (Animator, AnimatorStateInfo, Animation, AnimationState): parameters and states keep their
// values; nothing is animated. A clip an Animator is given (a prefab's JSON: "m_Clips") plays when its parameter is
// set, or when the object becomes active if it has none, and its animation events (methods of the object's behaviours)
// are called at its end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>A clip of the controller: played when Parameter is set (a trigger, or an integer to Value); after
        /// Length seconds of playing (not while speed is 0) its Events are sent to the object.</summary>
        [Serializable]
        public class Clip
        {
            public string Parameter;
            public int Value;
            public float Length;
            public string[] Events;
        }

        [SerializeField] private List<Clip> m_Clips = new List<Clip>();
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private AnimatorStateInfo _state;

        public float speed { get; set; } = 1f;

        /// <summary>A stable hash of a name (FNV-1a), the same for the same name in every run.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _parameters.TryGetValue(id, out var v) && v is bool b && b;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value)
        {
            _parameters[id] = value;
            PlayClips(id, value);
        }
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _parameters.TryGetValue(id, out var v) && v is int i ? i : 0;

        /// <summary>A trigger stays set (GetBool reads it): no state machine consumes it.</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            SetBool(id, true);
            PlayClips(id, null);
        }

        private void PlayClips(int id, int? value)
        {
            foreach (var clip in m_Clips)
                if (StringToHash(clip.Parameter) == id && (value == null || value == clip.Value)) EndClip(clip, clip.Length);
        }

        private void EndClip(Clip clip, float after) => EngineLoop.After(after, () =>
        {
            if (!this || !isActiveAndEnabled) return;
            if (speed == 0f)
            {
                EndClip(clip, EngineLoop.FrameTime);
                return;
            }
            foreach (var name in clip.Events ?? new string[0]) gameObject.SendMessage(name);
        });

        /// <summary>The object became active: the clips without a Parameter (the default state) play.</summary>
        internal void Activated()
        {
            foreach (var clip in m_Clips)
                if (string.IsNullOrEmpty(clip.Parameter)) EndClip(clip, clip.Length);
        }

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) =>
            _state = new AnimatorStateInfo { shortNameHash = stateNameHash, normalizedTime = normalizedTime };

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        /// <summary>The clip's length in seconds; no clips here, so 0 unless a test sets it.</summary>
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        private string _playing;

        public AnimationState this[string name]
        {
            get
            {
                if (!_states.TryGetValue(name, out var state)) _states[name] = state = new AnimationState { name = name };
                return state;
            }
        }

        public bool Play(string animation)
        {
            _playing = animation;
            return true;
        }

        public bool IsPlaying(string name) => _playing == name;
    }
}
