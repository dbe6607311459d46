using UnityEngine;

namespace Other
{
	/// <summary>The scene's player of short sounds (buttons, tools) on its audio source.</summary>
	public class AudioPlayer : MonoBehaviour
	{
		private AudioSource _source;

		private void Awake()
		{
			_source = GetComponent<AudioSource>();
			if (_source == null)
			{
				_source = gameObject.AddComponent<AudioSource>();
			}
		}

		public void Play(AudioClip clip)
		{
			if (clip == null || _source == null)
			{
				return;
			}

			_source.PlayOneShot(clip);
		}
	}
}
