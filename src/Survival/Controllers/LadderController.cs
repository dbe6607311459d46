/*
 * Tells the player's Movement when it enters or leaves this ladder's trigger. The last player seen
 * is kept, so destroying the ladder calls ExitLadder for that player.
 */
using Survival.Views;
using UnityEngine;

namespace Survival.Controllers
{
	public partial class LadderController : MonoBehaviour
	{
		private Movement _player;

		private void OnTriggerEnter(Collider other)
		{
			if (!other.CompareTag("Player"))
			{
				return;
			}
			this._player = other.GetComponent<Movement>();
			this._player.EnterLadder(base.gameObject);
		}

		private void OnTriggerExit(Collider other)
		{
			if (!other.CompareTag("Player"))
			{
				return;
			}
			this._player = other.GetComponent<Movement>();
			this._player.ExitLadder(base.gameObject);
		}

		private void OnDestroy()
		{
			if (this._player)
			{
				this._player.ExitLadder(base.gameObject);
			}
		}
	}
}
