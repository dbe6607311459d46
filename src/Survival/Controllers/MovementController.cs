/*
 * Drives the first-person character from joystick input once per Step. When movement is enabled, a
 * step moves, plays footsteps and looks with the configured clamps; when it is disabled, the step
 * only looks within narrow limits. Each step also checks whether the view is swimming and fires
 * the belt-bar, swimming and event-message signals when that changes. Swim distance goes to
 * statistics in chunks of at least one unit. Any screen other than Game zeroes the velocity and
 * blocks movement.
 */
using Acme.Joys;
using DG.Tweening;
using Spreadsheets.Stepables;
using Statistics.Signals;
using Survival.Signals;
using Survival.Views;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
	public partial class MovementController : IStepable, IInitializable
	{
		private readonly Movement _view;
		private readonly JoysPlayer _player;
		private readonly Settings _settings;
		private readonly HideBeltBar _onHideBeltBar;
		private readonly Survival.Signals.Swimming _onSwimming;
		private readonly ScreenStateChange _screenState;
		private readonly StatisticsAdd _statisticsAdd;
		private readonly EventMessage _eventMessage;
		private Vector3 _velocity;
		private float _last;
		private bool _swimming;
		private bool _jump;
		private bool _isPause;
		private float _swimDistance;
		private Vector3 _oldPosition;
		private ScreenState _opened;

		public MovementController(Movement view, MovementControllerSettings movementControllerSettings,
			JoysPlayerSettings playerSettings, HideBeltBar onHideBeltBar, Survival.Signals.Swimming onSwimming,
			ScreenStateChange screenState, StatisticsAdd statisticsAdd, EventMessage eventMessage)
		{
			_onHideBeltBar = onHideBeltBar;
			_onSwimming = onSwimming;
			_screenState = screenState;
			_statisticsAdd = statisticsAdd;
			_view = view;
			_settings = movementControllerSettings.Settings;
			_player = playerSettings.Joys;
			_eventMessage = eventMessage;
			
			_screenState.Listen(OnScreenStateChange);
		}

		private void OnScreenStateChange(ScreenState state)
		{
			// Move returns early unless the screen is ScreenState.Game, so this zero move is the
			// last one until the game screen returns.
			_opened = state;
			
			if (_opened != ScreenState.Game)
			{
				_velocity = Vector3.zero;
				_view.Move(ref _velocity);
			}
		}

		public bool IsPaused
		{
			get { return false; }
		}
		
		[System.Serializable]
		public class Settings
		{
			public LayerMask Layer;
			[SerializeField] private AudioClip[] _water;
			[SerializeField] private AudioClip[] _raft;

			[Header("Moving")] 
			public float AntiBumpFactor = 0.75f;
			public float Walk = 2f;
			public float Swiming = 1f;	
			public float Jump = 7f;
			public float Gravity = 20f;
			public float Radius = 0.5f;
			
			[Header("Footsteps")]
			public float Footstep = 0.6f;
			public float Splash = 0.6f;
			
			[Header("Looking")]
			public float Yaw = 6f;
			public float Pitch = 3f;
			public float YawClamp = 360f;
			public float PitchClamp = 90f;

			public AudioClip GetGround()
			{
				return _raft[Random.Range(0, _raft.Length)];
			}

			public AudioClip GetSwimming()
			{
				return _water[Random.Range(0, _water.Length)];
			}
		}

		private bool _disableMove;
		private float _waterLevel;
		
		public void Step()
		{
			if (!_disableMove)
			{
				Move();
				Footstep();
				Look();
			}
			else
			{
				LookLimited();
			}

			var swim = _view.IsSwimming();
			
			if (_swimming != swim)
			{
				_swimming = swim;
				_onHideBeltBar.Fire(swim);
				_onSwimming.Fire(swim);
				// The reference point resets on each change, so distance covered before entering
				// the water is not counted.
				_oldPosition = _view.transform.position;
				
				// Entering the water fires a timed message, and leaving it fires the same message
				// with the Infinity type.
				var messageType = swim ? EventMessageType.Timer : EventMessageType.Infinity;
				_eventMessage.Fire("Swimming", messageType);
			}

			if (_swimming)
			{
				if (_view.transform.position != _oldPosition)
				{
					_swimDistance += Vector3.Distance(_view.transform.position, _oldPosition);
					_oldPosition = _view.transform.position;
				}
				
				// Distance builds up across steps and is sent once it reaches 1. For example,
				// steps of 0.4, 0.4 and 0.3 send 1.1 and reset the total to 0.
				if (_swimDistance >= 1)
				{
					_statisticsAdd.Fire("player.swimDistance", _swimDistance);
					_swimDistance = 0;
				}
			}
		}
		
		private void Move()
		{
			if(_opened != ScreenState.Game)
				return;

			var bySwimming = _swimming && !_view.UseLadder;
			var speed = bySwimming ? _settings.Swiming : _settings.Walk;
			if (!_view.UseLadder)
			{
				_velocity.x = _player.Sideways.Value * speed;
				_velocity.z = _player.Straight.Value * speed;
				
				if (_view.Grounded)
				{
					// Grounded steps start y at a small negative value instead of zero, and
					// gravity is then subtracted below.
					_velocity.y = -_settings.AntiBumpFactor;
					if (_swimming && _velocity.sqrMagnitude > 0)
					{
						var colliders = Physics.OverlapSphere(_view.Position, _settings.Radius,
							_settings.Layer);

						if (colliders != null && colliders.Length > 0)
						{
							foreach (var collider in colliders)
							{
								// Auto-jump check: the angle is measured between the direction
								// from the collider to the player and the horizontal input. Angles
								// of 0 to 30, 60 to 120 and 150 to 180 degrees trigger a jump, so
								// 45 does not but 90 does. The first match sets the jump speed and
								// ends the search.
								Vector2 site = new Vector2(_view.Position.x, _view.Position.z) - new Vector2(collider.transform.position.x, collider.transform.position.z);
								Vector2 move = new Vector2(_velocity.x, _velocity.z);
								var angle = Vector2.Angle(site, move);

								if (move.sqrMagnitude > 0)
								{
									if (angle <= 30 || (angle >= 60 && angle <= 120) || angle >= 150)
									{
										_velocity.y = _settings.Jump;
										break;
									}
								}
							}
						}
					}
				}

				// Gravity is subtracted after any jump, so a jump of 7 with gravity 20 at 0.02 s
				// per step leaves 6.6.
				_velocity.y -= _settings.Gravity * Time.deltaTime;
			}
			else
			{
				// On a ladder, pulling back within 0.4 of the ground moves the character
				// horizontally off it. Otherwise forward input climbs and backward input descends.
				if (_view.UseLadder && _view.GroundDistance < 0.4 && _player.Straight.Value < 0)
				{
					_velocity.z = _player.Straight.Value * speed;
					_velocity.y = 0;
				}
				else
				{
					_velocity.y = _player.Straight.Value * speed;
					_velocity.z = 0;
				}

				_velocity.x = _player.Sideways.Value * speed;
			}

			_view.Move(ref _velocity);
		}
		
		private void Footstep()
		{
			// _last holds the earliest time for the next sound. Each sound pushes it Footstep or
			// Splash seconds ahead, which is 0.6 by default.
			if (_view.Grounded && Time.realtimeSinceStartup - _last > 0)
			{
				if (_view.Velocity.sqrMagnitude > 0)
				{
					var audio = _swimming ? _settings.GetSwimming() : _settings.GetGround();
					_last = Time.realtimeSinceStartup + (_swimming ? _settings.Splash : _settings.Footstep);
					_view.Play(audio);
				}
			}
		}

		private void Look()
		{
			_view.Yaw(_player.Yaw.Value * _settings.Yaw * _player.Sensitivity, _settings.YawClamp);
			_view.Pitch(_player.Pitch.Value * _settings.Pitch * _player.Sensitivity, _settings.PitchClamp);
		}
		
		private void LookLimited()
		{
			// The limited look uses fixed clamps of 30 for yaw and 60 for pitch instead of the
			// values from the settings.
			_view.Yaw(_player.Yaw.Value * _settings.Yaw * _player.Sensitivity, 30);
			_view.Pitch(_player.Pitch.Value * _settings.Pitch * _player.Sensitivity, 60);
		}

		public void StopMoving(bool stop)
		{
			_disableMove = stop;
		}

		public void SetPosition(Vector3 position)
		{
			_view.SetPosition(position);
		}

		public Vector3 GetPosition()
		{
			return _view.Position;
		}

		public void LookAt(Vector3 position)
		{
			_view.LookAt(position);
		}

		public void Initialize()
		{
			_waterLevel = _view.WaterLevel();
		}
	}
}
