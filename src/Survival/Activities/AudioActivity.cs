using System.Linq;
using Survival.Models;
using UnityEngine;

namespace Survival.Activities
{
	/// <summary>An activity with a tool in hand whose clips (from ArmsData, by the tool's uid) play as it is taken
	/// in, acts and is put back.</summary>
	public abstract class AudioActivity
	{
		protected ArmsData _armsData;

		private readonly Other.AudioPlayer _audioPlayer;
		private ToolsAudio[] _clips = new ToolsAudio[0];

		protected AudioActivity(ArmsData armsData, Other.AudioPlayer audioPlayer)
		{
			_armsData = armsData;
			_audioPlayer = audioPlayer;
		}

		/// <summary>Takes the clips of the tool now in hand.</summary>
		protected void UpdateAudioData(string uid)
		{
			_clips = _armsData.Get(uid).Clips ?? new ToolsAudio[0];
		}

		protected void PlayRandomInAudio() => PlayRandom(ToolsAudioState.In);

		protected void PlayRandomActionAudio() => PlayRandom(ToolsAudioState.Action);

		protected void PlayRandomOutAudio() => PlayRandom(ToolsAudioState.Out);

		private void PlayRandom(ToolsAudioState state)
		{
			var clips = _clips.Where(x => x.AudioState == state && x.Clips != null).SelectMany(x => x.Clips).ToArray();
			if (clips.Length == 0 || _audioPlayer == null)
			{
				return;
			}

			_audioPlayer.Play(clips[Random.Range(0, clips.Length)]);
		}
	}
}
