/*
 * Shows the player's hunger and thirst bars and offers, for each stat, a restore button that plays
 * a rewarded video and then raises that stat. Step runs every tick: it refreshes the view and
 * shows a button only when the stat's value-to-maximum ratio is low and the matching cooldown
 * Status has run its period. A press travels OnRestoringButton → OnWatch → the advert, and the
 * reward is applied later in OnCompleteVideo. _currentStatus carries the pressed stat from the
 * button handler to that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Survival.Models;
using Survival.Views.Panels;
using Survival.Widgets.Enums;
using Survival.Widgets.UI.Button;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
	public partial class HealthManager : IHud, Spreadsheets.Stepables.IStepable, IPanel
	{
		private readonly UIHudStatusBar _view;
		private readonly PlayerStatus _statusPlayer;
		private readonly PaidAdvertise _advertise;
		private readonly AnalyticsManager _analytics;
		private readonly Transitions _transitions;
		/// <summary>
		/// Cooldown Status entries, found by Uid in the injected list; their Timer and Period
		/// decide whether each restore button may show.
		/// </summary>
		private readonly Status _hunger;
		private readonly Status _thirst;
		private float _currentHungre;
		private float _currentThirst;
		private bool _preloaded;
		/// <summary>
		/// Set on each button press and read when the video completes, so a second press before
		/// completion changes which stat gets the reward.
		/// </summary>
		private Status _currentStatus;

		public string Uid
		{
			get { return "Health"; }
		}

		public HealthManager(
			UIHudStatusBar view,
			PlayerStatus statusPlayer,
			PaidAdvertise advertise,
			Transitions transitions,
			List<Status> statuses,
			AnalyticsManager analytics)
		{
			_view = view;
			_statusPlayer = statusPlayer;

			_advertise = advertise;
			_analytics = analytics;

			_transitions = transitions;

			// First throws when no entry matches, so the injected list must contain both a
			// "Hunger" and a "Thirst" Status.
			_hunger = statuses.First(x => x.Uid == "Hunger");
			_thirst = statuses.First(x => x.Uid == "Thirst");
		}

		/// <summary>
		/// Thresholds are fractions of a stat's maximum: preload mark, button-visibility mark, and
		/// the share restored by one video.
		/// </summary>
		private float _preloadPercent = 0.95f;
		private float _showButtonPercent = 0.75f;
		private float _restoringPercent = 0.25f;

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
		}

		public void Detach()
		{
			_view.Detach();
		}

		public void Listen()
		{
			_view.Listen((type, button) => OnRestoringButton(type, button));
		}

		public void Unlisten()
		{
			_view.Unlisten();
		}

		public bool IsPaused
		{
			// The panel counts as paused whenever its view object is inactive in the hierarchy.
			get { return !_view.gameObject.activeInHierarchy; }
		}

		public void Step()
		{
			_view.Refresh(_statusPlayer);

			// The float cast makes the division fractional; Value 60 of Maximum 100 gives 0.6.
			_currentHungre = _statusPlayer.Hunger.Value / (float) _statusPlayer.Hunger.Maximum;
			if (_currentHungre < _preloadPercent && _preloaded == false)
			{
				_preloaded = true;
			}

			// The button shows only when the ratio is below 0.75 and the cooldown has elapsed;
			// with a ratio of 0.6 and Timer below Period it stays hidden.
			if (_currentHungre < _showButtonPercent)
			{
				if (_hunger.Timer >= _hunger.Period)
					_view.HungerRestoringActive(true);
				else
				{
					_view.HungerRestoringActive(false);
				}
			}
			else
			{
				_view.HungerRestoringActive(false);
			}

			_currentThirst = _statusPlayer.Thirst.Value / (float) _statusPlayer.Thirst.Maximum;
			if (_currentThirst < _preloadPercent && _preloaded == false)
			{
				_preloaded = true;
			}

			if (_currentThirst < _showButtonPercent)
			{
				if (_thirst.Timer >= _thirst.Period)
					_view.ThirstRestoringActive(true);
				else
				{
					_view.ThirstRestoringActive(false);
				}
			}
			else
			{
				_view.ThirstRestoringActive(false);
			}
		}

		private void OnRestoringButton(RestoringType kind, UISimpleButton button)
		{
			if (kind == RestoringType.Hunger)
			{
				_currentStatus = _statusPlayer.Hunger;
			}
			else if (kind == RestoringType.Thirst)
			{
				_currentStatus = _statusPlayer.Thirst;
			}
			else
			{
				// Unknown kinds throw before the network check or the advert are touched.
				throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
			}

			// When the device is offline, only the NoInternet alert is shown and no advert is
			// requested.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				OnWatch(kind, button);
			}
			else
			{
				_transitions.Alert.Fire("NoInternet");
			}
		}

		private void OnWatch(RestoringType type, UISimpleButton button)
		{
			// Show returns an immediate status, and the reward arrives later through the callback.
			var result = _advertise.Show(Advertise.Video, x => OnCompleteVideo(x, button));

			Debug.Log("[Restore] Result: " + result);
			switch (result)
			{
				// A successful start resets that stat's cooldown, so the next Step hides the
				// button until Timer reaches Period again.
				case AdvertiseResult.Ok:

					switch (type)
					{
						case RestoringType.Hunger:
							_hunger.Timer = 0;

							break;
						case RestoringType.Thirst:
							_thirst.Timer = 0;
							break;
					}

					break;
				case AdvertiseResult.Failed:
					_transitions.Alert.Fire("NoInternet");
					break;
				// Preload leaves everything unchanged, so the button stays usable.
				case AdvertiseResult.Preload:
					break;
				// Any other result locks the pressed button in the view.
				default:
					ButtonLocked(type);
					break;
			}
		}

		private void OnCompleteVideo(AdvertiseResult result, UISimpleButton button)
		{
			if (result == AdvertiseResult.Ok)
			{
				// Adds 25% of the maximum, capped at the maximum and truncated to int: Value 40 of
				// 100 gives 0.65, which becomes 65; Value 90 gives 1.15, which is capped to 100.
				_currentStatus.SetValue(
					(int) (_currentStatus.Maximum *
						   Mathf.Min((float) _currentStatus.Value / _currentStatus.Maximum + _restoringPercent, 1f)));
				var parameters = new Dictionary<string, object>
				{
					{"restoretype", _currentStatus.Uid}
				};
				_analytics.Event("player.status.restore", parameters);
				_analytics.Event("ad.impression.vast", new Dictionary<string, object> {{"placement", "restoring"}});
			}
		}

		private void ButtonLocked(RestoringType type)
		{
			// Any kind other than Hunger locks the thirst button.
			if (type == RestoringType.Hunger)
			{
				_view.HungerRestoringLocked();
			}
			else
			{
				_view.ThirstRestoringLocked();
			}
		}

		public partial class Transitions
		{
			public readonly Acme.Gui.Signals.OpenSignal<AlertAttentionPopupManager, string> Alert;

			[Inject]
			public Transitions(WindowsController window)
			{
				// Opens the alert popup; Fire takes a key string such as "NoInternet".
				Alert = window.Window<AlertAttentionPopupManager, string>();
			}
		}
	}
}
