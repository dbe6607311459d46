/*
 * Chase behaviour for the soldier on UniversalMove, moving through a CharacterController: Idle
 * reads speed and attack distance, and MoveToPlayer stores the attack callback. Each Update,
 * unless paused, stopped or attacking, refreshes visibility from the visions and ends the
 * animation when the player appears or vanishes. While the player is visible, it walks toward them
 * and hands over to attacking within range.
 */
using System;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSoldier
{
	public class SoldierMove : UniversalMove
	{
		public SoldierMove()
		{
			_speed = 2f;
			_gravity = 9.8f;
			_moveDirection = Vector3.zero;
		}

		public override void Idle(params string[] parameters)
		{
			if (_isStop) return;
			Start();
			_speed = float.Parse(parameters[0]);
			_attackDistance = float.Parse(parameters[1]);

			_isNowAttack = false;
		}

		public override void MoveToPlayer(float acceleration, Action startAttack = null)
		{
			if (_isStop) return;
			_movePlayer = true;
			_startAttack = startAttack;
			_isNowAttack = false;
		}

		private void Update()
		{
			if (_isPause || _isNowAttack || _isStop) return;

			CheckPlayerDisappeared();

			if (_movePlayer)
			{
				MoveToPlayer();

				CheckPlayerNearForAttack();
			}
		}

		private void CheckPlayerNearForAttack()
		{
			var direction = _moveDirection - transform.position;

			if (direction.magnitude < _attackDistance)
			{
				// From here Update returns early until Idle or MoveToPlayer clears _isNowAttack.
				_isNowAttack = true;
				if (_startAttack != null) _startAttack();
			}
		}

		private void CheckPlayerDisappeared()
		{
			var visible = CheckForPlayer(out _moveDirection);

			if (!_movePlayer)
			{
				if (visible)
				{
					EndAnimation();
					Debug.Log("стоим. появился игрок");
				}
			}

			if (_movePlayer && !visible)
			{
				EndAnimation();
				Debug.Log("движемся. пропал игрок");
			}

			// Overwritten with visibility every frame, so the flag set by MoveToPlayer lasts only
			// until the next Update.
			_movePlayer = visible;
		}

		private void MoveToPlayer()
		{
			var direction = _moveDirection - transform.position;

			// A fixed 9.8 downward part is added before normalizing; a player 3 units ahead gives
			// about 0.29 × _speed of horizontal motion.
			direction += Vector3.down * _gravity;
			direction = direction.normalized * _speed;

			transform.LookAt(new Vector3(_moveDirection.x, transform.position.y, _moveDirection.z));

			_character.Move(direction * Time.deltaTime);
		}

		private bool CheckForPlayer(out Vector3 position)
		{
			for (int i = 0; i < _visions.Length; i++)
			{
				if (_visions[i].PlayerPos.IsPlayerFound)
				{
					position = _visions[i].PlayerPos.Coords;

					return true;
				}
			}

			position = Vector3.negativeInfinity;

			return false;
		}

		private void Start()
		{
			if (_character == null)
			{
				_character = GetComponent<CharacterController>();
			}
		}
	}
}
