/*
 * Plays the animator's Show trigger when the observed quest-start uid matches one of Uids. Start
 * subscribes to the observer, and each update records whether the current uid matches. OnEnable
 * fires Show again for a remembered match, so an element that was disabled at the time still
 * appears when it is re-enabled.
 */
using System.Linq;
using Observer;
using UnityEngine;
using Zenject;

namespace Survival.UIController
{
	[RequireComponent(typeof(Animator))]
	public partial class AnimatorShow : MonoBehaviour
	{
		[Inject] private ObserverManager _observerManager;

		/// <summary>The quests whose start shows this element.</summary>
		public string[] Uids = new string[0];

		private Animator _animator;
		private Observer.Interfaces.IObserver<string> _state;
		private bool _show;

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
