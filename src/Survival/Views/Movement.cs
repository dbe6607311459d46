/*
 * Drives a player's character controller: other code calls Move, Yaw and Pitch, with yaw turning
 * the root and pitch turning the first child. It tracks touched ladders, water level and ground
 * distance, plays a damage sound, advances a look tutorial, and eases the view toward a point on
 * PlayerLookAt. Awake caches components and subscribes to the signals, and Dispose, run on level
 * unload, unsubscribes them.
 */
using System.Collections;
using System.Collections.Generic;
using LoadLevelManager;
using LoadLevelManager.Signals;
using Other;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Survival.Views
{
	[RequireComponent(typeof(CharacterController))]
	public partial class Movement : MonoBehaviour
	{
		[Inject] private UnloadLevel _unloadLevel;
		[Inject] private Damage _onDamage;
		[Inject] private TutorialStepDone _stepDone;
		[Inject] private PlayerLookAt _playerLookAt;

		[SerializeField] private AudioClip _getDamageAudioClip;
		[SerializeField] private AudioSource _audio;

		private CharacterController _controller;
		private Transform _transform;
		private Transform _child;
		private Quaternion _rotation;
		private WaterMove _water;
		private RaycastHit _hit;
		private bool _grounded;
		private bool _isSwimming;
		private bool _hasFocus = true;
		private bool _touchLadder;
		/// <summary>
		/// Ladders currently touched; _touchLadder stays true while any remain, and the look angle
		/// is measured to the first one.
		/// </summary>
		private readonly List<GameObject> _usedLadder = new List<GameObject>();
		private float _lookAngle;
		private bool _tutorial;
		private float _yaw;
		private float _pitch;

		public float GroundDistance { get; private set; }

		public bool UseLadder
		{
			// A ladder straight ahead gives 0 degrees and one directly behind gives 180, so only a
			// ladder not roughly behind counts.
			get { return _touchLadder && _lookAngle < 150; }
		}

		public bool Grounded
		{
			get { return _grounded; }
		}

		public Vector3 Position
		{
			get
			{
				if (_transform == null)
				{
					_transform = transform;
				}

				return _transform.position;
			}
		}

		public void SetPosition(Vector3 position)
		{
			if (_transform == null)
			{
				_transform = transform;
			}

			_transform.position = position;
		}

		public void LookAt(Vector3 position)
		{
			if (_transform == null)
			{
				_transform = transform;
			}

			_transform.LookAt(position);
		}

		public Vector3 Velocity
		{
			get { return _controller.velocity; }
		}

		/// <summary>
		/// Pitch needs Awake to have set _child. Each call accumulates into a stored angle clamped
		/// to plus or minus clamp and applies it on top of the root's starting rotation.
		/// </summary>
		public void Yaw(float angle, float clamp)
		{
			_yaw = Clamp(_yaw + angle, clamp);
			_transform.localRotation = _rotation * Quaternion.AngleAxis(_yaw, Vector3.up);
		}

		public void Pitch(float angle, float clamp)
		{
			_pitch = Clamp(_pitch + angle, clamp);
			_child.localRotation = _rotation * Quaternion.AngleAxis(_pitch, Vector3.left);
		}

		private void Awake()
		{
			_controller = GetComponent<CharacterController>();
			_transform = transform;
			_child = _transform.GetChild(0);
			_rotation = transform.localRotation;
			_water = FindObjectOfType<WaterMove>();
			_onDamage.Listen(PlayAudio);
			_stepDone.Listen(OnTouch);
			_playerLookAt.Listen(FocusOn);
			_unloadLevel.Listen(Dispose);
		}

		private void Dispose()
		{
			_onDamage.Unlisten(PlayAudio);
			_stepDone.Unlisten(OnTouch);
			_playerLookAt.Unlisten(FocusOn);
			_unloadLevel.Unlisten(Dispose);
		}

		private void PlayAudio(string source, int amount)
		{
			Play(_getDamageAudioClip);
		}

		private void OnTouch(string uid)
		{
			if (uid == "Move")
			{
				_tutorial = true;
			}
		}

		public void Play(AudioClip clip)
		{
			_audio.PlayOneShot(clip);
		}

		public void Move(ref Vector3 velocity)
		{
			// Velocity is local and per second: it is turned into world space and scaled by frame
			// time, and grounded means the controller touched something below.
			var flags = _controller.Move(_transform.TransformDirection(velocity) * Time.deltaTime);
			_grounded = (flags & CollisionFlags.Below) != 0;
		}

		private static float Clamp(float angle, float half)
		{
			// Wraps by one turn only past ±360, then clamps: 370 with half 80 gives 10, and -400
			// gives -40.
			if (angle < -360f)
			{
				angle += 360f;
			}

			if (angle > 360f)
			{
				angle -= 360f;
			}

			return Mathf.Clamp(angle, -half, half);
		}

		public bool IsSwimming()
		{
			// Updating GroundDistance is a side effect: a 0.25-radius sphere cast reaches up to 10
			// units down against the Foundation layer.
			Physics.SphereCast(transform.position, 0.25f, -transform.up, out _hit, 10, LayerMask.GetMask("Foundation"));
			GroundDistance = _hit.distance;

			// Swimming means being at or below the height of the WaterMove object found in Awake.
			var isSwimming = transform.position.y <= WaterLevel();
			_isSwimming = isSwimming;
			return isSwimming;
		}

		public float WaterLevel()
		{
			return _water.transform.position.y;
		}

		private void Update()
		{
			if (!_hasFocus)
			{
				return;
			}

			if (_touchLadder)
			{
				var ladderPos = new Vector2(_usedLadder[0].transform.position.x, _usedLadder[0].transform.position.z);
				var playerpos = new Vector2(this.transform.position.x, (this.transform.position.z));
				var playerforward = new Vector2(this.transform.forward.x, (this.transform.forward.z));
				_lookAngle = Vector2.Angle(playerforward, ladderPos - playerpos);
			}

			if (_tutorial)
			{
				// After the Move step, Look fires once when the child's world yaw enters 340–345
				// or 15–20 degrees.
				if (_child.eulerAngles.y > 340 && _child.eulerAngles.y < 345 ||
				    _child.eulerAngles.y > 15 && _child.eulerAngles.y < 20)
				{
					_tutorial = false;
					_stepDone.Fire("Look");
				}
			}
		}

		private void FocusOn(Vector3 position, float time)
		{
			StartCoroutine(DoFocusOn(position, time));
		}

		private IEnumerator DoFocusOn(Vector3 position, float time)
		{
			float pitch = _pitch, yaw = _yaw;
			var direction = position - _child.position;
			var rot = Quaternion.LookRotation(direction.normalized, _child.up).eulerAngles;
			// Look rotations give x in 0–360, so 350 becomes -10 and is negated to 10 because
			// pitch turns about Vector3.left.
			var pitchTarget = -Mathf.DeltaAngle(0f, rot.x);
			var yawTarget = rot.y;
			float speed = 1f;
			// The step count is fixed from the first frame: a time of 1 with 0.02 s frames gives
			// step 0.02 and 50 iterations.
			var step = (Time.deltaTime * speed) / time;
			var loopCount = (int) (1 / step);

			var pitchStep = (pitchTarget - _pitch) * step;
			var yawStep = yawTarget - _yaw;
			// A yaw difference over 180 turns the other way, taking the shorter arc.
			if (yawStep > 180f)
				yawStep = (yawTarget - _yaw) - 360f;
			yawStep *= step;
			for (int current = 0; current < loopCount; ++current)
			{
				_pitch += pitchStep;
				_yaw += yawStep;
				yield return null;
			}

			// Ends exactly on target; only the stored angles change, and they take effect on the
			// next Yaw or Pitch call.
			_pitch = pitchTarget;
			_yaw = yawTarget;
		}

		public void EnterLadder(GameObject ladder)
		{
			_usedLadder.Add(ladder);
			_touchLadder = true;
		}

		public void ExitLadder(GameObject ladder)
		{
			// Remove takes out one instance, so a ladder entered twice needs two exits.
			_usedLadder.Remove(ladder);
			if (_usedLadder.Count == 0)
			{
				_touchLadder = false;
			}
		}
		private void OnApplicationFocus(bool hasFocus) {
			_hasFocus = hasFocus;
		}
	}
}
