/*
 * Bobs an item up and down. _delta swings between -MAX_DELTA and MAX_DELTA at _plusDelta per
 * second and flips direction at each bound, and the world Y moves by the same step. Init
 * randomises the starting phase, and DoPause freezes the motion.
 */
using System;
using UnityEngine;

namespace Survival.Components
{
	public partial class FloatingItemComponent : MonoBehaviour
	{
		private readonly float MAX_DELTA = 0.04f;

		private float _delta;
		private float _plusDelta = 0.02f;
		private bool _isPause;

		public bool IsFloating { get; set; }
		public bool IsActive { get { return this.gameObject.activeSelf; } }

		public Vector3 Position
		{
			get
			{
				return base.transform.localPosition;
			}
			set
			{
				base.transform.localPosition = value;
			}
		}

		public void Init()
		{
			this._delta = UnityEngine.Random.Range(-this.MAX_DELTA, this.MAX_DELTA);
		}

		private void Update()
		{
			if (this._isPause)
			{
				return;
			}
			this._delta += this._plusDelta * Time.deltaTime;
			if (this._delta > this.MAX_DELTA)
			{
				this._delta = this.MAX_DELTA;
				this._plusDelta = 0f - this._plusDelta;
			}
			if (this._delta < -this.MAX_DELTA)
			{
				this._delta = -this.MAX_DELTA;
				this._plusDelta = 0f - this._plusDelta;
			}
			// At 0.02 per second with a bound of 0.04, a half cycle lasts 4 seconds and lifts the
			// item by 0.08; a height outside -2..1 snaps back to 0.
			float y = base.transform.position.y + this._plusDelta * Time.deltaTime;
			if (y < -2f || y > 1f)
			{
				y = 0f;
			}
			base.transform.position = new Vector3(base.transform.position.x, y, base.transform.position.z);
		}

		public void DoPause(bool onPause)
		{
			this._isPause = onPause;
		}
	}
}
