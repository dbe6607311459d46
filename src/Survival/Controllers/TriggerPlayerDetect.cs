/*
 * Relays Player-tagged objects entering and leaving this trigger to the IPlayerDetect component on
 * _object, such as DoorController.
 */
using UnityEngine;

namespace Survival.Controllers
{
	public partial class TriggerPlayerDetect : MonoBehaviour
	{
		[SerializeField] private GameObject _object;

		private IPlayerDetect _detect;

		private void Start()
		{
			this._detect = this._object.GetComponent<IPlayerDetect>();
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other == null)
			{
				return;
			}
			if (this._detect == null)
			{
				// If the trigger fires before Start has run, the component lookup is done here
				// instead.
				this.Start();
			}
			if (this._detect == null)
			{
				return;
			}
			if (other.CompareTag("Player"))
			{
				this._detect.PlayerDetect(true);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (!other.CompareTag("Player"))
			{
				return;
			}
			this._detect.PlayerDetect(false);
		}
	}
}
