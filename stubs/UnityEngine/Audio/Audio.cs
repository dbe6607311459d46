// Stand-in for Unity (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): sources keep their clip, loop flag
// and play state, a mixer its exposed parameters; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [SerializeField] private bool m_Loop;

        public AudioClip clip { get; set; }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;

        /// <summary>A one-shot leaves the source's own clip and play state as they are.</summary>
        public void PlayOneShot(AudioClip clip) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _parameters = new System.Collections.Generic.Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);
    }
}
