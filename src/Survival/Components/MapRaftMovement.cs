/*
 * Loops a bob on the map raft. Each sequence moves the object to world point (0, _height, 0) with
 * a cubic ease-in, then back to the world origin with an ease-out. On completion, Reset clears
 * _playing so the next Update starts another sequence, and _playing keeps sequences from
 * overlapping.
 */
using DG.Tweening;
using UnityEngine;

namespace Survival.Components
{
	public partial class MapRaftMovement : MonoBehaviour
	{
		[SerializeField] private float _height;
		[SerializeField] private float _duration;
		private bool _playing;
		private Sequence _move;

		private void Update()
		{
			if (this._playing)
			{
				return;
			}
			this._playing = true;
			this._move = TweenSettingsExtensions.OnComplete<Sequence>(TweenSettingsExtensions.Append(TweenSettingsExtensions.Append(DOTween.Sequence(), TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOMove(base.gameObject.transform, new Vector3(0f, this._height, 0f), this._duration, false), Ease.InCubic)), TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOMove(base.gameObject.transform, new Vector3(0f, 0f, 0f), this._duration, false), Ease.OutCubic)), new TweenCallback(this.Reset));
		}

		public void Reset()
		{
			this._playing = false;
		}
	}
}
