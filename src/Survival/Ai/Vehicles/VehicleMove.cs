/*
 * Tweens a vehicle between points at a set speed and keeps its passengers glued to it while it
 * moves. _process holds the state: Initialiaze starts at Stop, MoveTo sets Move, and Pause and
 * Stop halt the tweens. A MoveTo that arrives during a pause is stored and replayed by Resume.
 * Pause(float) schedules an automatic Resume, which LateUpdate performs once the time has passed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Survival.Ai.Vehicles
{
	public partial class VehicleMove : MonoBehaviour
	{
		public enum TypeVehicleMovement
		{
			Move,
			Pause,
			Stop
		}

		public float Speed { get; set; }

		private List<VehicleManager.Passanger> _passangers;
		private VehicleMove.TypeVehicleMovement _process;
		/// <summary>
		/// Time.time at which a timed pause ends; 0 means no timed pause is pending.
		/// </summary>
		private float _pauseTime;
		private bool _needPauseNextMove;
		private Vector3 _pausePoint;
		private Action _pauseOnEnd;

		public void Initialiaze(List<VehicleManager.Passanger> passangers)
		{
			this._passangers = passangers;
			this._process = VehicleMove.TypeVehicleMovement.Stop;
		}

		public void SetPosition(Vector3 point)
		{
			base.transform.position = point;
		}

		public void MoveTo(Vector3 point, Action OnEndMove)
		{
			if (this._process == VehicleMove.TypeVehicleMovement.Pause)
			{
				this._needPauseNextMove = true;
				this._pausePoint = point;
				this._pauseOnEnd = OnEndMove;
				return;
			}
			this._process = VehicleMove.TypeVehicleMovement.Move;
			// Duration is distance over Speed, so the motion runs at constant speed: 10 units at
			// Speed 5 takes 2 seconds.
			float magnitude = (point - base.transform.position).magnitude;
			float duration = magnitude / this.Speed;
			base.transform.DOMove(point, duration, false).OnComplete(new TweenCallback(OnEndMove.Invoke));
			// A target below y=0 counts as going under: the vehicle shrinks to 0.05 over half the
			// trip, and its materials fade to transparent grey over a third of it.
			if (point.y < 0f)
			{
				base.transform.DOScale(0.05f, duration / 2f);
				foreach (Renderer renderer in base.transform.GetComponentsInChildren<Renderer>())
				{
					renderer.material.DOColor(new Color(0.5f, 0.5f, 0.5f, 0f), duration / 3f);
				}
			}
		}

		public void LookAt(Vector3 point)
		{
			float magnitude = (point - base.transform.position).magnitude;
			float duration = magnitude / this.Speed;
			base.transform.DOLookAt(point, duration, AxisConstraint.None, null);
		}

		private void LateUpdate()
		{
			if (this._pauseTime != 0f)
			{
				if (this._pauseTime > Time.time)
				{
					return;
				}
				// Cleared before Resume, because Resume only acts while _pauseTime is 0.
				this._pauseTime = 0f;
				this.Resume();
			}
			if (this._process == VehicleMove.TypeVehicleMovement.Pause || this._process == VehicleMove.TypeVehicleMovement.Stop || this._passangers == null)
			{
				return;
			}
			// Only in Move state, each passenger is placed at the vehicle position plus its fixed
			// offset, after the frame's movement.
			foreach (VehicleManager.Passanger passanger in this._passangers)
			{
				passanger.Obj.transform.position = base.transform.position + passanger.RelativePlace;
			}
		}

		public void Stop()
		{
			if (this == null || base.gameObject == null)
			{
				return;
			}
			// Killing without completing means pending MoveTo OnComplete callbacks are not raised.
			base.transform.DOKill(false);
			this._process = VehicleMove.TypeVehicleMovement.Stop;
		}

		public void Pause()
		{
			if (this == null || base.gameObject == null)
			{
				return;
			}
			base.transform.DOPause();
			this._process = VehicleMove.TypeVehicleMovement.Pause;
		}

		public void Pause(float time)
		{
			this.Pause();
			Debug.Log("time for paus=" + time);
			this._pauseTime = time + Time.time;
		}

		public void Resume()
		{
			if (this == null || base.gameObject == null)
			{
				return;
			}
			if (this._process == VehicleMove.TypeVehicleMovement.Pause && this._pauseTime == 0f)
			{
				base.transform.DOPlay();
				this._process = VehicleMove.TypeVehicleMovement.Move;
				if (this._needPauseNextMove)
				{
					// _process is already Move at this point, so this call starts the stored move
					// instead of storing it again.
					this.MoveTo(this._pausePoint, this._pauseOnEnd);
					this._needPauseNextMove = false;
				}
			}
		}

	}
}
