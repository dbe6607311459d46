/*
 * Places a raft behind the player, tweens it forward with DOTween, then sinks and hides it.
 * Initialiaze positions and shows it. Move drives it to the stored end point and reports arrival
 * through a callback. Destroy sinks it. IsMove stays true from Move until the sink tween
 * completes, and while it is true Initialiaze does nothing.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Survival.Ai.Raft
{
	public partial class Raft : MonoBehaviour
	{
		[SerializeField] private float _startDistanceFromPlayer;
		[SerializeField] private float _endDistanceFromPlayer;
		[SerializeField] private float _timeForMoved;
		[SerializeField] private float _depthForSink;
		[SerializeField] private float _timeToSink;

		private Vector3 _endPosition;

		public bool IsMove { get; private set; }

		public void Initialiaze(Vector3 playerPosition)
		{
			if (this.IsMove)
			{
				return;
			}
			this.IsMove = false;
			// Both points lie behind the player along -Z and are lowered by 0.75; for example, end
			// distance 3 from (0,0,10) gives (0,-0.75,7).
			this._endPosition = playerPosition + Vector3.back * this._endDistanceFromPlayer + new Vector3(0f, -0.75f, 0f);
			base.gameObject.transform.position = playerPosition + Vector3.back * this._startDistanceFromPlayer + new Vector3(0f, -0.75f, 0f);
			base.gameObject.SetActive(true);
		}

		public void Move(Action endMove)
		{
			this.IsMove = true;
			base.transform.DOMove(this._endPosition, this._timeForMoved, false).OnComplete(new TweenCallback(endMove.Invoke));
		}

		public void Destroy()
		{
			base.transform.DOMove(base.transform.position + new Vector3(0f, -this._depthForSink, 0f), this._timeToSink, false).OnComplete(delegate
			{
				this.IsMove = false;
				base.gameObject.SetActive(false);
			});
		}

		public Vector3 GetPosition()
		{
			return base.transform.position;
		}
	}
}
