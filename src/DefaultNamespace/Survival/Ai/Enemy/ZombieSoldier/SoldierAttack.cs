/*
 * Melee loop for a soldier enemy built on UniversalAttack: MeleeAttack parses distance, rate and
 * damage and arms the loop. While any vision sees the player within range plus 0.15, Update holds
 * the enemy at its start position facing the player and fires the damage signals once per delay.
 * Losing the player or moving out of range ends the attack through EndAnimation.
 */
using UnityEngine;
using DefaultNamespace.Survival.Ai.Enemy;

namespace DefaultNamespace.Survival.Ai.Enemy.ZombieSoldier
{
	public class SoldierAttack : UniversalAttack
	{
		public SoldierAttack()
		{
			_moveDirection = Vector3.zero;
		}

		public override void MeleeAttack(params string[] parameters)
		{
			if (_isStop) return;
			Start();
			_startPositionZombie = transform.position;
			// [0] distance, [1] attacks per second, inverted to a delay (2 gives 0.5 s), [2]
			// damage floored to int; float.Parse throws on bad input.
			_attackDistance = float.Parse(parameters[0]);
			_attackTimeDelay = 1 / float.Parse(parameters[1]);
			_attackDamage = (int) Mathf.Floor(float.Parse(parameters[2]));

			_isNowAttack = true;
			// The first hit lands one delay after the start.
			_timeForNextAttack = Time.time + _attackTimeDelay;
		}

		private void Update()
		{
			if (_isPause || !_isNowAttack || _isStop) return;

			bool playerFounded = CheckForPlayer(out _moveDirection);
			if (playerFounded)
			{
				LookAtPlayer();
			}

			var direction = _moveDirection - transform.position;

			if (!playerFounded || (direction.magnitude > _attackDistance + 0.15f && playerFounded != false))
			{
				Debug.Log("end attack");
				_isNowAttack = false;
				EndAnimation();

				return;
			}

			if (Time.time > _timeForNextAttack)
			{
				_damage.Fire("Zombie", _attackDamage);
				_damageWithPosition.Fire("Zombie", _attackDamage, transform.position);
				PlaySound(_attackSound);
				_timeForNextAttack = Time.time + _attackTimeDelay;
			}
		}

		private void LookAtPlayer()
		{
			transform.LookAt(new Vector3(_moveDirection.x, transform.position.y, _moveDirection.z));
			// Restores the recorded start position so turning never moves the enemy.
			transform.position = _startPositionZombie;
		}

		private bool CheckForPlayer(out Vector3 position)
		{
			// Takes the first vision that sees the player; otherwise the position is negative
			// infinity.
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
