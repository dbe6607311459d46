/*
 * Swings a door away from the player. TriggerPlayerDetect reports the player's presence through
 * PlayerDetect. The door's own trigger records which side the player is on and whether the cell
 * the door would swing into is empty in the Building. Update then rotates the door open by a fixed
 * step per frame, or back to its starting rotation at _closeSpeed degrees per second once the
 * player has gone.
 */
using Construct;
using Survival.Views;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
	public partial class DoorController : MonoBehaviour, IPlayerDetect
	{
		[SerializeField] private float _openAngle = 90f;
		[SerializeField] private float _step = 5f;
		[SerializeField] private float _closeSpeed = 180f;

		[Inject] private Construct.Model.Building _building;

		private Quaternion _defaultRotate;
		private Vector3 _worldForward;
		private Vector3 _worldBack;
		private Vector3 _localPoint;
		private Transform _player;
		private bool _collide;
		private bool _isPlayerStay;

		private void Start()
		{
			this._defaultRotate = base.transform.localRotation;
			// Probe points half a unit to each side of the door in local X, sampled once at Start.
			this._worldForward = base.transform.TransformPoint(new Vector3(0.5f, -1f, 0.4f));
			this._worldBack = base.transform.TransformPoint(new Vector3(-0.5f, -1f, 0.4f));
		}

		private void OnTriggerEnter(Collider other)
		{
			if (!other.CompareTag("Player"))
			{
				return;
			}
			this._player = other.transform;
			this._localPoint = base.transform.InverseTransformPoint(this._player.position);
			// A player on the negative-X side opens the door toward positive X, so the forward
			// probe must be empty.
			if (this._localPoint.x < 0f)
			{
				if (!this._building.IsEmpty(this._worldForward, Air.Center))
				{
					return;
				}
				this._collide = true;
				return;
			}
			else
			{
				if (!this._building.IsEmpty(this._worldBack, Air.Center))
				{
					return;
				}
				this._collide = true;
				return;
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (!other.CompareTag("Player"))
			{
				return;
			}
			this._player = null;
			this._collide = false;
		}

		private void Update()
		{
			if (!this._isPlayerStay)
			{
				if (base.transform.localRotation != this._defaultRotate)
				{
					base.transform.localRotation = Quaternion.RotateTowards(base.transform.localRotation, this._defaultRotate, this._closeSpeed * Time.deltaTime);
				}
				return;
			}
			if (!this._collide)
			{
				return;
			}
			this._localPoint = base.transform.InverseTransformPoint(this._player.position);
			if (this._localPoint.x < 0f)
			{
				// Opening stops once Y lies within [_openAngle, 270]; with 90 and a step of 5,
				// that takes 18 frames.
				if (base.transform.localEulerAngles.y >= this._openAngle)
				{
					if (base.transform.localEulerAngles.y <= 270f)
					{
						return;
					}
				}
				base.transform.Rotate(Vector3.up, this._step);
				return;
			}
			// Mirror case: rotating negatively from 0 wraps to 355, and rotation stops once Y
			// falls to 360 - _openAngle, for example 270.
			if (base.transform.localEulerAngles.y <= 360f - this._openAngle && base.transform.localEulerAngles.y >= 90f)
			{
				return;
			}
			base.transform.Rotate(Vector3.up, -this._step);
		}

		public void PlayerDetect(bool result)
		{
			this._isPlayerStay = result;
		}
	}
}
