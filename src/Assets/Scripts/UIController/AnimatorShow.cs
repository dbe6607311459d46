using System.Linq;
using DebugScreen.Phdk.Controllers.State;
using Survival.Services;
using Survival.Services.Files;
using UnityEngine;
using Zenject;

namespace Survival.UIController
{
	[RequireComponent(typeof(Animator))]
	public partial class AnimatorShow : MonoBehaviour
	{
		[Inject] private ObserverManager _observerManager;

		private void Start()
		{
			_animator = GetComponent<Animator>();
			_state = _observerManager.GetObserver<string>("QuestStartUid");
			_state.Update += StateOnUpdate;
		}

		private void StateOnUpdate(string questUid)
		{
			if (Uids.Any(f => f == questUid))
			{
				_show = true;
				_animator.SetTrigger("Show");
			}
			else
			{
				_show = false;
			}
		}

		private void OnEnable()
		{
			if (_show)
			{
				_animator.SetTrigger("Show");
			}
		}
	}
}
