/*
 * Runs fishing with a rod as a three-state machine. In the None state, Act casts: it hides the
 * belt bar, plays the "in" audio and runs the arm animation with the drawer's Drop as its
 * callback. The drawer then calls OnCollide, which enters Collide and alerts the bobber, or
 * OnMiss, which resets and shows a message. The bobber's click event calls Take, and a true result
 * adds one FishFresh. Swimming, pausing or leaving the Default screen reset the state, and Check
 * reports the bobber's last catch condition.
 */
using UnityEngine;
using Survival.Drawers;
using Survival.Models;
using Survival.Windows;
using Survival.Windows.Panels;
using Survival.Signals;

namespace Survival.Activities
{
	public partial class Fishing : AudioActivity, IActivityLerp
	{
		/// <summary>
		/// None is idle, Action means the line is cast and waiting, and Collide means the bobber
		/// has hit.
		/// </summary>
		private enum State
		{
			None, Action, Collide
		}

		private State _state;

		private Containers.Models.Cell _selected;

		private readonly FishingDrawer                    _fishing;
		private readonly Pickables                        _pickables;
		private readonly Containers.Controllers.StackContainer _container;
		private readonly HudFishingBobber                 _bobber;

		private readonly AddItemMessage                   _addMessage;
		private readonly Arms                             _arms;
		private readonly Survival.Signals.Swimming        _onSwimming;
		private readonly HideBeltBar                      _onHideBeltBar;
		private readonly Statistics.Signals.StatisticsInc _statisticsInc;
		private readonly EventMessage                     _eventMessage;
		private readonly Installers.Pause                 _pause;

		private float timer;
		private bool  _isSwim;
		private bool  _isCheck;

		public Fishing(FishingDrawer fishing, Pickables pickables, Containers.Controllers.StackContainer container,
			AddItemMessage addMessage,
			Arms arms, Survival.Signals.Swimming onSwimming, HideBeltBar onHideBeltBar, ArmsData armsData, Other.AudioPlayer audioPlayer,
			HudFishingBobber bobber, Statistics.Signals.StatisticsInc statisticsInc, EventMessage eventMessage, Installers.Pause pause) : base(armsData, audioPlayer)
		{
			_fishing = fishing;
			_pickables = pickables;
			_container = container;
			_addMessage = addMessage;
			_arms = arms;
			_onSwimming = onSwimming;
			_onHideBeltBar = onHideBeltBar;
			_bobber = bobber;
			_statisticsInc = statisticsInc;
			_eventMessage = eventMessage;
			_pause = pause;
			// Bobber events are wired once, for the life of this object.
			_bobber.OnClickAction += Take;
			_bobber.OnCatchAction += Catch;
			_onSwimming.Listen(OnSwimming);
			_pause.Listen(OnPause);
		}

		public string Icon { get { return "function_icon_05"; } }

		public int Priority
		{
			get { return 200; }
		}

		private void OnSwimming(bool isSwim)
		{
			_isSwim = isSwim;
			// Every swimming change, true or false, resets the state and disables the drawer.
			_state = State.None;
			// Unity's null comparison skips a drawer whose game object is gone.
			if (_fishing.gameObject != null)
			{
				_fishing.Disable();
			}
		}

		public bool IsActual(ScreenState state)
		{
			if (state != ScreenState.Default)
			{
				// The first non-default frame with a selection runs Disable and clears _selected,
				// so later frames return early.
				if (_selected == null)
				{
					return false;
				}
				Disable();
				return false;
			}
			_selected = _container.Selected();

			var isFishingRod = _selected != null && _selected.Thing != null && _selected.Thing.Use == Things.Enums.ThingUse.FishingRod;
			if (isFishingRod)
			{
				_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
				// Loads this rod's audio using the thing's uid string.
				UpdateAudioData(_selected.Thing.Uid.Uid);
			}
			return isFishingRod;
		}

		public void Disable()
		{
			_state = State.None;
			if (_fishing != null && _fishing.gameObject != null)
			{
				_fishing.Disable();
			}
			_arms.Disable();
			_selected = null;
		}

		public void Act()
		{
			// While swimming, Act does nothing.
			if (!_isSwim)
			{
				// The drawer callbacks are registered on every Act, before the state is examined.
				_fishing.Listen(OnCollide, OnMiss);
				switch (_state)
				{
					case State.None:
						_state = State.Action;
						_onHideBeltBar.Fire(true);
						PlayRandomInAudio();
						_arms.Use(_selected.Thing.Use, _fishing.Drop);
						break;
					// A press while the line is out is ignored.
					case State.Action:
						break;
					case State.Collide:
						_bobber.Act();
						// Acting after a collision ends the cast through Take(false), which gives
						// no fish. Take also reads _selected, so a selection must exist.
						Take(false);
						break;
				}
			}
		}

		private void Catch(bool cond)
		{
			// Stores the bobber's catch condition, which Check reports.
			_isCheck = cond;
		}

		public bool Check()
		{
			return _isCheck;
		}
		
		public void Take(bool result)
		{
			_state = State.None;
			PlayRandomOutAudio();
			_onHideBeltBar.Fire(false);
			_arms.Disable();
			// The arms are disabled and then redrawn, which returns the rod to its idle pose.
			_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
			if (_fishing.gameObject != null)
			{
				_fishing.Disable();
			}
			// Only a true result counts the statistic, puts one FishFresh into the container and
			// shows the add message.
			if (result)
			{
				_statisticsInc.Fire("player.fishCaught");
				_container.Put(new Things.Models.ThingType("FishFresh"), 1);
				_addMessage.Fire(new Things.Models.ThingType("FishFresh"), 1);
			}
		}

		public void OnCollide()
		{
			_state = State.Collide;
			PlayRandomActionAudio();
			_bobber.OnFishing();
		}

		public void OnMiss()
		{
			_state = State.None;
			_arms.Disable();
			_arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
			if (_fishing.gameObject != null)
			{
				_fishing.Disable();
			}
			_onHideBeltBar.Fire(false);
			// A miss shows the "RodNotEnoughDistance" event message with the Timer type.
			_eventMessage.Fire("RodNotEnoughDistance", EventMessageType.Timer);
		}

		void OnPause(bool pause)
		{
			if (pause)
			{
				Disable();
			}
		}

		public bool IsUse()
		{
			// Reports in use for as long as a cast is in progress.
			return _state != State.None;
		}

		public float Press()
		{
			return 0f;
		}

		public void Release()
		{
		}

		public void NotActual()
		{
		}
	}
}
