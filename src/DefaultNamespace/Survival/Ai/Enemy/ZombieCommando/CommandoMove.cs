/*
 * Drives a swimming enemy to the nearest raft piece and then across the raft toward the player,
 * reporting each finished step through the injected EnemyActionDone signal keyed by _uid. Update
 * runs one mode per frame in priority order: swimming (started by MoveToNearObject), waiting out a
 * climb, waiting out the demolition of a blocking construction, then walking toward the player
 * (started by MoveToPlayer). Walking probes for obstacles with sphere overlaps and sidesteps to a
 * free point on a ring. A construction that keeps blocking the way is removed through the builder
 * after a demolition delay. Pause freezes Update, the animator and the audio until Resume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieCommando
{
	public partial class CommandoMove : MonoBehaviour, IEnemyMove, IEnemyAct
	{
		/// <summary>
		/// Fired with _uid and a TypeEndAction: Done when a step finished, AddAction when another
		/// action is needed.
		/// </summary>
		[Zenject.Inject] private global::Survival.Signals.EnemyActionDone _enemyActionDone;
		[Zenject.Inject] private Builder _builder;
		[Zenject.Inject] private Construct.Controller.BuilderHelper _builderHelper;
		[Zenject.Inject] private global::Survival.Views.Movement _player;

		/// <summary>
		/// Layers treated as raft pieces: used to end swimming, to check for a foundation under the
		/// feet, and to search for the nearest target.
		/// </summary>
		[SerializeField] private LayerMask _layerForAttack;
		[SerializeField] private float _distanceForDetectRaft;
		[SerializeField] private float _speed;
		/// <summary>
		/// Seconds the demolition animation runs before the blocking construction is removed.
		/// </summary>
		[SerializeField] private float _timeToDestroyObject;
		[SerializeField] private AudioClip _swimSound;
		[SerializeField] private AudioClip _jumpSound;

		private string _uid;
		private float _movementSpeed;
		private float _attackRange;
		private float _acceleration;
		private Action _endAnimation;
		private Animator _animator;
		private AudioSource _audio;
		private bool _isPause;
		private bool _moveToPlayer;
		private bool _moveToPlayerOnRaft;
		private bool _isMoveZomb;
		private bool _isMoveZomb2;
		private bool _tempSwim;
		/// <summary>
		/// Next Time.time at which RaftAttack checks for crowding, so that check runs once per
		/// second.
		/// </summary>
		private float _onePerSecond;
		private float _waitClimb;
		/// <summary>
		/// Earliest Time.time for the fall check; it stays zero until a climb finishes, so the
		/// enemy cannot fall before climbing.
		/// </summary>
		private float _timeToCanFall;
		private float _timerDestroyObject;
		private string _objectForDestroy;
		/// <summary>
		/// Per-construction count of how often it blocked walking; see ContinueWalk.
		/// </summary>
		private Dictionary<string, int> _constuctionsNotAllowWalk;
		/// <summary>
		/// Last ring of offsets from FindFreePlace, kept only for gizmo drawing.
		/// </summary>
		private Vector3[] _points;
		/// <summary>
		/// Current destination, shared by the swimming and walking modes.
		/// </summary>
		private Vector3 _target;

		public void Idle(params string[] parameters)
		{
			// parameters[0] is the movement speed and parameters[1] the attack range. The default
			// of 1 is overwritten by TryParse, which writes 0 on failure, so an unparsable value
			// gives 0.
			if (parameters.Length == 0) return;
			_movementSpeed = 1;
			_attackRange = 1;
			float.TryParse(parameters[0], out _movementSpeed);
			float.TryParse(parameters[1], out _attackRange);
		}

		public void Move(Vector3 point, float time) { }

		public void StartAnimation(string trigger, Action endAnimation)
		{
			_endAnimation = endAnimation;
			GetAnimator().SetTrigger(trigger);
			// A climb starts a 1.25 s wait in Update, after which Done is fired and the fall check
			// is armed.
			if (trigger == "Climb") _waitClimb = Time.time + 1.25f;
			// Each Swim trigger nudges _speed by up to ±0.08 so swimmers drift apart; the change
			// accumulates over calls.
			if (trigger == "Swim") _speed += UnityEngine.Random.Range(-0.08f, 0.08f);
		}

		public void StartAnimation(int index, Action endAnimation)
		{
			_endAnimation = endAnimation;
			GetAnimator().SetInteger("Action", index);
			if (index == 0)
			{
				PlaySoundLoop(_swimSound);
			}

			// Index 4 slides the enemy 0.5 units toward negative x over 0.5 s.
			if (index == 4)
			{
				transform.DOMoveX(transform.position.x - 0.5f, 0.5f);
			}

			Debug.Log(index);
		}

		public void MoveToNearObject(float acceleration)
		{
			_acceleration = acceleration;
			// GetNearObject returns negative infinity when nothing qualifies; the x check catches
			// that and asks for another action instead of swimming.
			_target = GetNearObject() + Vector3.down * 0.2f;
			if (float.IsNegativeInfinity(_target.x))
			{
				_enemyActionDone.Fire(_uid, TypeEndAction.AddAction);
				return;
			}

			_moveToPlayer = true;
		}

		public void MoveToPlayer(float acceleration, Action startAttack = null)
		{
			_isMoveZomb = false;
			_isMoveZomb2 = false;
			// Snaps to the raft walking height and clears any pending sidestep before walking
			// starts.
			transform.position = new Vector3(transform.position.x, 0.082f, transform.position.z);
			_moveToPlayerOnRaft = true;
			_acceleration = acceleration;
		}

		public void SetUid(string uid)
		{
			_uid = uid;
		}


		public void Listen()
		{
		
		}

		public void Unlisten()
		{
		
		}

		/// <summary>
		/// Ends walking and cancels a pending demolition; swimming and a climb wait are left
		/// running.
		/// </summary>
		public void Stop() { _moveToPlayerOnRaft = false; _timerDestroyObject = 0; }

		public void Pause()
		{
			Debug.Log("PAUSE");
			if (_isPause == true) return;
			var animator = GetAnimator();
			if (animator != null) animator.speed = 0;
			_isPause = true;
		
			if (_audio != null)
			{
				_audio.Pause();
			}
		}

		private Animator GetAnimator()
		{
			// Uses Unity's destroyed-object null check; on a destroyed component the cached
			// animator, possibly null, is returned.
			if (this != null && gameObject != null)
			{
				if (_animator == null)
				{
					_animator = GetComponent<Animator>();
				}
			}
			return _animator;
		}

		public void Resume()
		{
			Debug.Log("RESUME");
			if (_isPause == false) return;
			var animator = GetAnimator();
			if (animator != null) animator.speed = 1;
			_isPause = false;
			if (_audio != null)
			{
				_audio.UnPause();
			}
		}

		private void PlaySound(AudioClip clip)
		{
			// One-shot sounds are dropped while paused.
			if (_isPause)
				return;
			if (_audio == null)
			{
				_audio = GetComponent<AudioSource>();
			}
			_audio.PlayOneShot(clip);
		}

		private void PlaySoundLoop(AudioClip clip)
		{
			if (_audio == null)
			{
				_audio = GetComponent<AudioSource>();
			}

			_audio.clip = clip;
			_audio.loop = true;
			_audio.Play();
		}

		private void Update()
		{
			// Swimming preempts everything, then the climb wait, then the demolition wait; walking
			// runs only when none of these is active.
			if (_isPause) return;
			if (_moveToPlayer)
			{
				RaftAttack();
				return;
			}

			if (_waitClimb != 0)
			{
				if (_waitClimb < Time.time)
				{
					_waitClimb = 0;
					_enemyActionDone.Fire(_uid, TypeEndAction.Done);
					_timeToCanFall = Time.time + 0.62f;
				}

				return;
			}

			if (_timerDestroyObject != 0)
			{
				if (_timerDestroyObject < Time.time)
				{
					_timerDestroyObject = 0;
					// After demolition the construction is removed, the Move animation restarts
					// and walking resumes.
					_builder.RemoveObject(_objectForDestroy);
					StartAnimation("Move", null);
					_moveToPlayerOnRaft = true;
				}
				return;
			}
			if(_moveToPlayerOnRaft) PlayerAttack();

		}

		private void PlayerAttack()
		{
			// Once the fall check is armed and nothing solid lies under the feet, the enemy sinks
			// to y -1.8 over 0.5 s and then requests another action with AddAction.
			if (_moveToPlayer == false && _timeToCanFall != 0 && _timeToCanFall < Time.time && NotFoundationForZomb())
			{
				_timeToCanFall = Time.time + 0.01f;
				_moveToPlayerOnRaft = false;
				StartAnimation("Fall", null);
				transform.DOMoveY(-1.8f, 0.5f).OnComplete(() => {  _enemyActionDone.Fire(_uid, TypeEndAction.AddAction); });
			}
			else
			{
				// IsCanMove may also start demolition as a side effect.
				if (IsCanMove())
				{
					var dir = _player.transform.position - transform.position;
					if (dir.magnitude < _attackRange - 0.1f)
					{
						_enemyActionDone.Fire(_uid, TypeEndAction.Done);
						_moveToPlayerOnRaft = false;
						return;
					}
				}

				// Sidestep sequence: walk to the free point, shift the target 0.4 along +z or -z
				// (cos ±1.57 is about 0), walk there through Moving, then resume the chase. The
				// equality tests work because MoveTowards lands exactly on the target.
				if (_isMoveZomb)
				{
					if (transform.position == _target)
					{
						if (UnityEngine.Random.Range(0, 2) == 0) 
							_target += new Vector3(0.4f * Mathf.Cos(1.57f), 0, 0.4f * Mathf.Sin(1.57f));
						else
							_target += new Vector3(0.4f * Mathf.Cos(-1.57f), 0, 0.4f * Mathf.Sin(-1.57f));
						_isMoveZomb = false;
						_isMoveZomb2 = true;
					}
					else
					{
						MoveZomb();
					}
				}
				else if (_isMoveZomb2)
				{
					if (transform.position == _target)
					{
						_isMoveZomb2 = false;
					}
					else
					{
						Moving();
					}
				}
				else
				{
					// Chase the player's horizontal position at the enemy's own height.
					_target = new Vector3(_player.transform.position.x, transform.position.y, _player.transform.position.z);
					Moving();
				}
			}
		}

		private bool NotFoundationForZomb()
		{
			// Sphere of radius 0.4 centred 0.5 below the enemy, on the attack layers only.
			var colliders = Physics.OverlapSphere(transform.position + Vector3.down * 0.5f, 0.4f, _layerForAttack);
			return colliders.Length == 0;
		}

		private void Moving()
		{
			if (IsCanMove())
			{
				MoveZomb();
			}
			else
			{
				// If no free place exists, the current position comes back, no sidestep starts and
				// the next frame retries.
				_target = FindFreePlace();
				if (_target != transform.position)
				{
					_isMoveZomb2 = false;
					_isMoveZomb = true;
				}
			}
		}

		private void MoveZomb()
		{
			// Speed is _movementSpeed × _speed × acceleration; for example 1 × 2 × 1.5 gives 3
			// units per second.
			var velocity = _movementSpeed * _speed * Time.deltaTime * _acceleration;
			transform.position = Vector3.MoveTowards(transform.position, _target, velocity);
			transform.LookAt(_target);
		}

		private bool IsCanMove()
		{
			// Probes a 0.13-radius sphere 0.3 above the feet on all layers. Layers 10 and 18 and
			// objects named Water are ignored, and the first other collider blocks movement. If
			// that collider is a construction, ContinueWalk decides whether to stop walking, play
			// action 3, face it and start the demolition timer.
			var start = transform.position + Vector3.up * 0.3f;
			var colliders = Physics.OverlapSphere(start, 0.13f);
			if (colliders.Length == 0)
			{
				Debug.Log("пусто");
				return true;
			}

			foreach (var coll in colliders)
			{
				if (coll.gameObject.layer != 10 && coll.gameObject.layer != 18 && coll.gameObject.name != "Water")
				{
					var construct = coll.GetComponent<ConstructionInstance>();
					if (construct != null)
					{
						Debug.Log("obj="+construct.Uid);
						if (ContinueWalk(construct.Uid) == false)
						{
							_moveToPlayerOnRaft = false;
							StartAnimation(3, null);
							_objectForDestroy = construct.Uid;
							transform.DOLookAt(coll.transform.position, 0.75f);
							_timerDestroyObject = Time.time + _timeToDestroyObject;
						}
					}
					return false;
				}
			}
			return true;
		}

		private bool ContinueWalk(string constr)
		{
			if (_constuctionsNotAllowWalk == null)
			{
				_constuctionsNotAllowWalk = new Dictionary<string, int>();
			}

			// The first block registers the construction at 0 and returns true. The next six raise
			// it to 1–6 and also return true. The eighth raises it to 7, removes the entry and
			// returns false, which starts demolition.
			if (_constuctionsNotAllowWalk.ContainsKey(constr))
			{
				_constuctionsNotAllowWalk[constr]++;
				if (_constuctionsNotAllowWalk[constr] >= 7)
				{
					_constuctionsNotAllowWalk.Remove(constr);
					return false;
				}
				return true;
			}
			else
			{
				_constuctionsNotAllowWalk.Add(constr, 0);
				return true;
			}
		}

		private Vector3 FindFreePlace()
		{
			var start = transform.position + Vector3.up * 0.3f;
			// Tries up to 50 random picks from a 10-point ring of radius 0.5. A direction counts
			// as free when a 0.4-long ray from 0.3 above the feet hits nothing, and the returned
			// point keeps the current height.
			var points = GetPoints(0.5f);
			_points = points;
			for (var i = 0; i < points.Length * 5; i++)
			{
				var index = UnityEngine.Random.Range(0, points.Length);
				var end = points[index] + start;
				if (Physics.Raycast(start, points[index], 0.4f) == false)
				{
					return new Vector3(end.x, transform.position.y, end.z);
				}
			}
			Debug.Log("нужно рушить, идти некуда");
			return transform.position;
		}

		private void OnDrawGizmos()
		{
			if (_points == null || _points.Length == 0)
			{
				return;
			}


			for (var i = 0; i < _points.Length; i++)
			{
				Gizmos.color = Color.yellow;
				// Points are offsets, so they are shifted by the current position for drawing.
				Gizmos.DrawSphere(_points[i] + transform.position, 0.25f);
			
				Gizmos.color = Color.green;

				var next = i != _points.Length - 1 ? _points[i+1] : _points[0];
				Gizmos.DrawLine(_points[i], next);
			}
		}

		private Vector3[] GetPoints(float radius)
		{
			var points = new Vector3[10];
			// Ten offsets on a horizontal circle, 2π/10 (36 degrees) apart.
			var step = 2 * Mathf.PI / points.Length;
			for(var i=0;i<points.Length; i++)
			{
				var angle = step * i;
				points[i] = new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);

			}

			return points;
		}


		private void RaftAttack()
		{
			// Swimming ignores _movementSpeed, and the height is capped at 0.2.
			var velocity = _speed * Time.deltaTime * _acceleration;
			transform.position= Vector3.MoveTowards(transform.position, _target, velocity);
			transform.LookAt(_target);

			var pos = transform.position;
			if (pos.y > 0.2f) transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
			
			if (_onePerSecond < Time.time)
			{
				// If another enemy is within 0.8 of a point 0.5 below, detour to a point 2.5–4.5
				// units left and 2.5–5.5 units forward or back, at depth -0.5, and reset Action 5
				// to -1.
				var colliders = Physics.OverlapSphere(transform.position + Vector3.down * 0.5f, 0.8f, LayerMask.GetMask("Enemy"));
				if (colliders.Length > 1)
				{
					_tempSwim = true;
					var rand = UnityEngine.Random.Range(0, 2);
					if (rand == 0)
					{
						_target = transform.position + Vector3.left * UnityEngine.Random.Range(2.5f, 4.5f) + Vector3.back * UnityEngine.Random.Range(-5.5f, -2.5f);
					}
					else
					{
						_target = transform.position + Vector3.left * UnityEngine.Random.Range(2.5f, 4.5f) + Vector3.back * UnityEngine.Random.Range(2.5f, 5.5f);
					}

					_target = new Vector3(_target.x, -0.5f, _target.z);

					if (GetAnimator().GetInteger("Action") == 5)
					{
						GetAnimator().SetInteger("Action", -1);
					}
				}

				_onePerSecond = Time.time + 1;
			}

			if (_tempSwim)
			{
				// Once within 0.1 of the detour point, retarget 0.5 above the nearest raft piece.
				if ((transform.position - _target).magnitude < 0.1f)
				{
					_target = GetNearObject() + Vector3.up * 0.5f;
					_tempSwim = false;
				}
			}

			// Swimming ends with Done when any attack-layer collider is within
			// _distanceForDetectRaft, or when the target is reached.
			var raftObjects = Physics.OverlapSphere(transform.position, _distanceForDetectRaft, _layerForAttack);
			if (raftObjects.Length > 0)
			{
				Debug.Log("EndSwim");
				OnEndMove();
			}
			else if (transform.position == _target)
			{
				OnEndMove();
			}
		}

		private void OnEndMove()
		{
			_moveToPlayer = false;
			transform.DOLookAt(_target + Vector3.up * 0.3f, 0.5f);
			_enemyActionDone.Fire(_uid, TypeEndAction.Done);
		}

		public Vector3 GetNearObject()
		{
			// Searches 200 units on the attack layers and keeps colliders whose y is exactly 0,
			// ordered by distance. It picks the closest one that has a ConstructionInstance and no
			// wall according to the builder helper, else the closest overall. The result is that
			// piece's x and z at height -0.15, or negative infinity if nothing is found.
			var colliders = Physics.OverlapSphere(transform.position, 200, _layerForAttack);
			if (colliders.Length > 0)
			{
				var objects = colliders.ToList().FindAll(f => f.transform.position.y == 0);
				if (objects == null || objects.Count == 0)
				{
					return Vector3.negativeInfinity;
				}
				var sorted = objects.OrderBy(f => Vector3.Distance(f.transform.position, transform.position));
				var result = sorted.FirstOrDefault();
				foreach (var build in sorted)
				{
					var construct = build.GetComponent<ConstructionInstance>();
					if (construct != null && _builderHelper.HasWall(build.transform.position) == false)
					{
						result = build;
						break;
					}
				}
				if (result != null)
				{
					var position = result.transform.position;
					return new Vector3(position.x, -0.15f, result.transform.position.z);
				}
				return Vector3.negativeInfinity;
			}
			Debug.Log("[SwimmerMove] Error find object for attack");
			return Vector3.negativeInfinity;
		}

		public void EndJump()
		{
			Debug.Log("END JUMP!!!!!!!!!!!!!!!!!");
			// Runs the callback stored by the last StartAnimation; it is not cleared, so a later
			// call runs it again.
			if (_endAnimation != null) _endAnimation();
		}
		
		public void PlayJumpWater()
		{
			if (_jumpSound != null)
			{
				PlaySound(_jumpSound);
			}
		}
	}
}
