/*
 * Runs hook throwing and pulling as a coroutine, DoAction, through the states None, Drop,
 * DropDone, Collide, Pull, DoPull and PullDone. Act and Press start the coroutine only when none
 * is running. The drawer's Press value charges the throw up to 0.99, then Release throws through
 * the arms. The routine waits for OnCollide, switches to pulling and reels in until the value is
 * at most 0.1. It then collects what was hooked, awards experience and resets. A miss, entering
 * water or leaving the Default screen stops the routine through DisableHook.
 */
using System.Collections;
using UnityEngine;
using Survival.Models;
using Survival.Drawers;
using Survival.Controllers;
using Survival.Windows;
using Survival.Signals;
using Other;

namespace Survival.Activities
{
	public partial class Hook : AudioActivity, IActivityLerp
	{
		private enum State
		{
			/// <summary>
			/// Drop is charging, DropDone is thrown and waiting, Collide means the hook has hit,
			/// Pull and DoPull are reeling, and PullDone means reeling has finished.
			/// </summary>
			None, Drop, DropDone, Collide, Pull, DoPull, PullDone
		}

		private State _state;

		private readonly PickablesManager _pickables;
		private readonly AddItem          _addItem;

		private Containers.Models.Cell _selected;

		private readonly HookDrawer                            _hook;
		private readonly Containers.Controllers.StackContainer _container;
		private readonly UnityHelper                           _unityHelper;
		private Coroutine                                      _routine;

		private readonly Arms                             _arms;
		private readonly HideBeltBar                      _onHideBeltBar;
		private readonly Survival.Signals.Swimming        _onSwimming;
		private readonly Statistics.Signals.StatisticsAdd _statisticsAdd;
		private readonly AddExpirience                    _addExpirience;
		private readonly TutorialStepDone                 _tutorialStepDone;

		public Hook(HookDrawer hook, PickablesManager pickables, Containers.Controllers.StackContainer container,
			AddItem addItem,
			Arms arms, HideBeltBar onHideBeltBar, Survival.Signals.Swimming onSwimming, ArmsData armsData, Other.AudioPlayer audioPlayer,
			Statistics.Signals.StatisticsAdd statisticsAdd, AddExpirience addExpirience, TutorialStepDone tutorialStepDone, UnityHelper unityHelper) : base(armsData, audioPlayer)
		{
			_hook = hook;
			_pickables = pickables;
			_container = container;
			_addItem = addItem;
			_arms = arms;
			_onHideBeltBar = onHideBeltBar;
			_onSwimming = onSwimming;
			_statisticsAdd = statisticsAdd;
			_addExpirience = addExpirience;
			_tutorialStepDone = tutorialStepDone;
			_unityHelper = unityHelper;
			// Drawer callbacks are wired once, in the constructor.
			_hook.Listen(OnCollide, OnMissEvent);
			_onSwimming.Listen(OnSwimming);
			// Each handler removes itself on its first call, which leaves the delegate null, so
			// each fires only once per instance.
			_hookDrop += OnDropHook;
			_hookPull += OnPullHook;
		}

		public string Icon { get { return "function_icon_05"; } }

		public int Priority
		{
			get { return 200; }
		}

		public void Listen(System.Action action)
		{
			_action = action;
		}

		void OnMissEvent()
		{
			OnMiss();
		}

		public bool IsActual(ScreenState state)
		{
			if (state != ScreenState.Default)
			{
				// Disable always returns false, so a non-default screen tears down any throw and
				// reports not actual.
				return Disable();
			}

			_selected = _container.Selected();
			var isHook = _selected != null && _selected.Thing != null && _selected.Thing.Use == Things.Enums.ThingUse.Hook
			               || _selected != null && _selected.Thing != null && _selected.Thing.Use == Things.Enums.ThingUse.MetalHook;
			if (isHook)
			{
				_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
				UpdateAudioData(_selected.Thing.Uid.Uid);
			}
			return isHook;
		}

		public void Act()
		{
			// Blocks a second coroutine while one is running.
			if (_routine != null)
			{
				return;
			}
			_use = true;
			if (_hookDrop != null)
			{
				_hookDrop();
			}
			_routine = _unityHelper.StartRoutine(DoAction());
		}

		public bool Check()
		{
			return false;
		}
		
		private System.Action _hookDrop;
		
		void OnDropHook()
		{
			_hookDrop -= OnDropHook;
		}
		
		private System.Action _hookPull;
		
		void OnPullHook()
		{
			_hookPull -= OnPullHook;
		}

		private void Take()
		{
			// Nothing hooked means no items, no statistics and no experience.
			var content = _hook.Take();
			if (content.Length == 0)
			{
				return;
			}
			var exp = 0;
			foreach (var collection in content)
			{
				var entries = _pickables.Get(collection).GetEntries();
				var allCount = 0;
				foreach (var item in entries)
				{
					// Trash entries are skipped, and special entries go to AddSpecial instead of
					// the inventory.
					if (!item.Special && item.Uid != "Trash")
					{
						var count = item.Count;
						allCount += count;
						_addItem.Fire(item.Uid, count);
						_statisticsAdd.Fire("resource.collected." + item.Uid, count);
					}
					else if (item.Special)
					{
						AddSpecial(item);
					}
				}
				// Each collection whose pickable is available adds 10 experience. For example,
				// three collections with two available give 30. The result is fired even when it
				// is 0.
				if ((_pickables.Get(collection) as PickableRandom).IsAvailable)
				{
					exp += 10;
				}
				_statisticsAdd.Fire("resource.collected.all", allCount);
			}
			_addExpirience.Fire(exp);
		}

		void AddSpecial(IItemEntry item)
		{
			Debug.Log("Собран специальный предмет " + item.Uid + " в количестве " + item.Count);
		}

		public void OnCollide(double distance)
		{
			_state = State.Collide;
			PlayRandomActionAudio();
			// Records how far the hook travelled when it hit.
			_statisticsAdd.Fire("hook.dropDistance", distance);
			if (Tutorial.UITutorialView.IsStart)
			{
				_tutorialStepDone.Fire("HookDrop");
			}
		}

		public void OnMiss()
		{
			_state = State.None;
			// A miss stops the routine, clears in-use, redraws the arms and empties the hook.
			_use = false;
			DisableHook();
			_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
			_hook.Take();
			_isMiss = true;
		}

		bool Disable()
		{
			_use = false;
			if (_selected == null)
			{
				return false;
			}
			// OnMiss runs only when the selection is still a hook, but the selection is cleared in
			// every case.
			if (_selected.Thing != null && (_selected.Thing.Use == Things.Enums.ThingUse.Hook || _selected.Thing.Use == Things.Enums.ThingUse.MetalHook))
			{
				OnMiss();
			}
			_selected = null;
			return false;
		}

		void OnSwimming(bool isSwim)
		{
			_isSwim = isSwim;
			// Only entering water resets the hook; leaving water just updates the flag.
			if (_isSwim)
			{
				_hook.Take();
				_state = State.None;
				_hook.HookDefaulState();
				DisableHook();
			}
		}

		void DisableHook()
		{
			// Clearing _routine is what allows Act or Press to start a new throw.
			if (_routine != null)
			{
				_unityHelper.StopRoutine(_routine);
				_routine = null;
			}
			_arms.Disable();
			// The belt bar is shown again only when not swimming.
			if (!_isSwim)
			{
				_onHideBeltBar.Fire(false);
			}
		}

		public bool IsUse()
		{
			return _use;
		}

		/// <summary>
		/// Press mirrors Act and always returns 0.
		/// </summary>
		public float Press()
		{
			if (_routine != null)
			{
				return 0f;
			}
			_use = true;
			if (_hookDrop != null)
			{
				_hookDrop();
			}
			_routine = _unityHelper.StartRoutine(DoAction());
			
			return 0f;
		}

		/// <summary>
		/// The drawer's press progress, which the phases compare against 0.99 and 0.1.
		/// </summary>
		private float _percent;

		private bool _isSwim;

		private bool _use;

		private bool _isMiss;
		
		private System.Action _action;

		public IEnumerator DoAction()
		{
			// Phase 1 charges the throw. The first frame moves None to Drop, and the loop ends
			// once the drawer reports at least 0.99.
			_percent = 0f;
			while (_percent < 0.99f)
			{
				if (_state == State.None)
				{
					_state = State.Drop;
					_hook.PressStart();
					_onHideBeltBar.Fire(true);
				}
				
				_percent = _hook.Press();
				yield return 0;
			}
			// Release in the Drop state moves to DropDone and throws through the arms with the
			// drawer's Drop as the callback.
			Release();
			// Phase 2 idles in DropDone until OnCollide sets Collide. It then steps to Pull and,
			// on the next frame, to DoPull, restarting the drawer's press each time.
			while (_state != State.DoPull)
			{
				if (_state == State.Collide)
				{
					_state = State.Pull;
					_hook.PressStart();
				}
				else if (_state == State.Pull)
				{
					if (_hookPull != null)
					{
						_hookPull();
					}
					_state = State.DoPull;
					_hook.PressStart();
				}
				yield return 0;
			}
			// Release in DoPull with a positive value stops the press and returns to Pull, which
			// phase 3 immediately switches back to DoPull.
			Release();
			yield return 0;
			while (_percent > 0.1f)
			{
				if (_state == State.Pull)
				{
					if (_hookPull != null)
					{
						_hookPull();
					}
					_state = State.DoPull;
					_hook.PressStart();
				}
				_percent = _hook.Press();
				// Once reeled to at most 0.1, the routine collects, plays the "out" audio and
				// stops itself through DisableHook. It then redraws the arms, and Release
				// completes the PullDone to None step.
				if (_state == State.DoPull && _percent <= 0.1f)
				{
					Take();
					PlayRandomOutAudio();
					DisableHook();
					_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
					_state = State.PullDone;
					Release();
				}
				yield return 0;
			}
			_routine = null;
		}

		public void Release()
		{
			try
			{
				// Only Drop, DoPull with a positive value, and PullDone with a value of at most
				// 0.1 change anything; other states pass through untouched.
				if (_state != State.None)
				{
					if (_state == State.Drop)
					{
						_state = State.DropDone;
						PlayRandomInAudio();
						_arms.Use(_selected.Thing.Use, _hook.Drop);
					}
					else if (_state == State.DoPull && _percent > 0.0f)
					{
						_hook.StopPress();
						_state = State.Pull;
					}
					else if (_state == State.PullDone && _percent <= 0.1f)
					{
						_state = State.None;
						_use = false;
						_hook.StopPress();
						if (Tutorial.UITutorialView.IsStart)
						{
							_tutorialStepDone.Fire("HookPull");
						}
					}
				}
			}
			catch (System.NullReferenceException)
			{
				Debug.LogError("[Hook.Release] Null");
			}
		}

		public void NotActual()
		{
			// Clears only the in-use flag and leaves any running routine going.
			_use = false;
		}
	}
}
