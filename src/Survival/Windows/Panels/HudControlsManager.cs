/*
 * Main control HUD: routes buttons to the pause, map, backpack, crafting and exit windows, runs
 * the context action button, and runs a timed, advert-rewarded Dublon chest. The screen state and
 * the activity-in-use flag live in Observables registered with ObserverManager, so other code can
 * watch them. Each Step picks the highest-priority actual activity; an IActivityLerp is kept in
 * _currentLerp and receives press and release every frame while in use. Listen and Unlisten are
 * guarded by _listen, and a look-at event removes view input for a delay, then restores it if
 * still listening. _isPauseInGame, set by the pause signal, blocks most inputs.
 */
using System;
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Joys;
using Acme.Localization.Controllers;
using Observer;
using Observer.Models;
using Other.UISupport;
using Quests;
using Spreadsheets.Stepables;
using Statistics;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views.PrimitiveView.Models;
using Survival.Views.UIView;
using DG.Tweening;
using LoadLevelManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Survival.Windows.Panels
{
	public partial class HudControlsManager : IHud, IStepable, IPanel
	{
		private readonly UIHudControlsPanel _view;
		private readonly JoysPlayer _player;
		private readonly AnalyticsManager _analytics;
		private readonly Swimming _onSwimming;
		private readonly Transitions _transitions;
		private readonly HideBeltBar _onHideBeltBar;
		private readonly ScreenStateChange _screenState;
		private readonly SaveGameManager _saveGame;
		private readonly AddSpecialItem _addSpecial;
		private readonly RemoveSpecialItem _removeSpecial;
		private readonly PaidAdvertise _advertise;
		private readonly BannerController _banner;
		private readonly LocalizationManager _localization;
		private readonly StatisticsAdd _statisticsAdd;
		private readonly StatisticsManager _statisticsManager;
		private readonly ObserverManager _observerManager;
		private readonly ScreenMessage _addItemToScreen;
		private readonly LevelManager _levelManager;
		private readonly PlayerLookAt _lookAt;
		private readonly TutorialManager _tutorialManager;
		private readonly Installers.Pause _pauseInGame;
		private readonly IActivity[] _activities;

		private Observable<ScreenState> _observableScreenState;
		private Observable<bool> _observableIsUseActivity;

		private ScreenState _opened;
		private IActivity _activity;
		private IActivityLerp _currentLerp;
		private bool _listen;
		private bool _pressed;
		private bool _lastPressed;
		private bool _isSwim;

		private DateTime _openTime;
		/// <summary>
		/// Decides the reward: a first chest pays a fixed 150 coins.
		/// </summary>
		private bool _firstChest;
		private bool _dublonActive;
		/// <summary>
		/// Expiry moment of the current chest offer, checked each Step by DublonTick.
		/// </summary>
		private DateTime _dublonTimeOut;

		public HudControlsManager(
			UIHudControlsPanel view,
			JoysPlayerSettings playerSettings,
			AnalyticsManager analytics,
			List<IActivity> activities,
			Swimming onSwimming,
			Transitions transitions,
			HideBeltBar onHideBeltBar,
			ScreenStateChange screenState,
			SaveGameManager saveGame,
			AddSpecialItem getSpecial,
			RemoveSpecialItem useSpecial,
			PaidAdvertise advertise,
			BannerController banner,
			LocalizationManager localization,
			StatisticsAdd statisticsAdd,
			StatisticsManager statisticsManager,
			ObserverManager observerManager,
			ScreenMessage addItemToScreen,
			LevelManager levelManager,
			PlayerLookAt lookAt,
			TutorialManager tutorialManager,
			Installers.Pause pauseInGame)
		{
			_observableScreenState = new Observable<ScreenState>("ScreenState", true);
			_observableIsUseActivity = new Observable<bool>("UseActivity", true);

			_view = view;
			_player = playerSettings.Joys;
			_analytics = analytics;
			_onSwimming = onSwimming;
			_transitions = transitions;
			_onHideBeltBar = onHideBeltBar;
			_screenState = screenState;
			_saveGame = saveGame;

			_addSpecial = getSpecial;
			_removeSpecial = useSpecial;

			_advertise = advertise;
			_banner = banner;
			_localization = localization;
			_statisticsAdd = statisticsAdd;
			_statisticsManager = statisticsManager;
			_observerManager = observerManager;
			_addItemToScreen = addItemToScreen;
			_levelManager = levelManager;
			_lookAt = lookAt;
			_tutorialManager = tutorialManager;
			_pauseInGame = pauseInGame;

			// Sorts the injected list in place by descending priority, so Step's first actual
			// activity is the highest-priority one.
			activities.Sort((a, b) => -a.Priority.CompareTo(b.Priority));
			_activities = activities.ToArray();

			_observerManager.RegisterObservable(ref _observableIsUseActivity);
			_observerManager.RegisterObservable(ref _observableScreenState);

			// Subscribed once in the constructor; Unlisten does not remove it, so pickups still
			// display while unlistened.
			_addItemToScreen.Listen(_view.ShowItemGet);
		}

		public string Uid
		{
			get { return "Controls"; }
		}

		/// <summary>
		/// Writes go through Observable.SetValue, so registered observers see every change of
		/// screen state.
		/// </summary>
		private ScreenState _state
		{
			get => _observableScreenState.Value;
			set => _observableScreenState.SetValue(value);
		}

		private bool _isUseActivity
		{
			get => _observableIsUseActivity.Value;
			set => _observableIsUseActivity.SetValue(value);
		}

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
			if (_listen)
			{
				return;
			}

			_listen = true;
			_screenState.Listen(_view.OnScreenStateChange);

			// Each Listen resets the screen to None and broadcasts it.
			_state = ScreenState.None;
			_screenState.Fire(_state);

			_pauseInGame.Listen(PauseInGame);

			_lookAt.Listen(OnPlayerLookAt);


			_view.Listen(
				_player,
				() => OnPause(),
				() => OnMap(),
				() => OnBackpack(),
				() => OnCrafting(),
				() => OnAction(),
				(b, data) => OnPress(b, data),
				() => OnDubli(),
				() => OnExitGame());

			_onSwimming.Listen(OnSwimming);

			_onHideBeltBar.Listen(_view.OnHideBelt);

			_addSpecial.Listen(OnAddSpecial);

			_openTime = DateTime.Now;
		}

		public void Unlisten()
		{
			if (!_listen)
			{
				return;
			}

			_listen = false;

			_lookAt.Unlisten(OnPlayerLookAt);

			_view.Unlisten();

			_screenState.Unlisten(_view.OnScreenStateChange);
			_onSwimming.Unlisten(OnSwimming);
			_onHideBeltBar.Unlisten(_view.OnHideBelt);
			_addSpecial.Unlisten(OnAddSpecial);
			
			_pauseInGame.Unlisten(PauseInGame);
		}

		private void PauseInGame(bool pause) =>
			_isPauseInGame = pause;

		private void OnMap()
		{
			// The map opens only once the tutorial condition holds and no in-game pause is active;
			// a click then records a statistic and loads the "Map" scene.
			if (!IsNeedLevelForMap())
			{
				return;
			}

			if (_isPauseInGame)
			{
				return;
			}

			_statisticsAdd.Fire("button.click.map", 1d);
			_levelManager.LoadScene("Map");
		}

		private bool IsNeedLevelForMap()
		{
			if(_tutorialManager == null)
			{
				return true;
			}

			// With no tutorial manager the map is always allowed; otherwise tutorial 19 gives
			// false and tutorial 20 gives true, and Step uses the same test to show the map
			// button.
			return _tutorialManager.CurrentTutorial() >= 20;
		}

		void OnPlayerLookAt(Vector3 position, float time)
		{
			// View input is dropped for the look-at duration. The DOTween call's true argument
			// ignores time scale, so the delay runs in real time.
			_view.Unlisten();
			DOVirtual.DelayedCall(time, EnableMovement, true);
		}

		private void EnableMovement()
		{
			// If Unlisten ran during the delay, the view is not re-subscribed.
			if (!_listen)
			{
				return;
			}

			_view.Listen(
				_player,
				() => OnPause(),
				() => OnMap(),
				() => OnBackpack(),
				() => OnCrafting(),
				() => OnAction(),
				(b, data) => OnPress(b, data),
				() => OnDubli(),
				() => OnExitGame());
		}

		private void OnAddSpecial(string uid)
		{
			if (uid != "Dublon")
			{
				return;
			}

			var entry = _statisticsManager.GetEntry("player.collected.dublon");
			// The chest counts as first when the dublon statistic has no entry or a zero total.
			_firstChest = entry == null || entry.Total == 0;
			_dublonActive = true;
			// Opens a two-minute offer window that DublonTick counts down.
			_dublonTimeOut = DateTime.Now.AddMinutes(2);
			_view.SetDublonButton(true);
			if (_firstChest)
			{
				_view.ShowDublonDescription();
			}
		}

		private void OnDubli()
		{
			if (_isPauseInGame)
			{
				return;
			}

			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				// The returned status is not used; the callback handles every outcome.
				_advertise.Show(Advertise.Video, OnCompleteVideo);
			}
			else
			{
				_transitions.NoInternet.Fire("NoInternet");
			}
		}

		private void OnCompleteVideo(AdvertiseResult result)
		{
			if (result == AdvertiseResult.Failed)
			{
				_transitions.NoInternet.Fire("NoInternet");
			}
			else
			{
				OnComplete(result, Advertise.Video);
			}
		}

		private void OnComplete(AdvertiseResult result, Advertise advertise)
		{
			switch (result)
			{
				case AdvertiseResult.Ok:
					int coins = 0;

					// Random.Range with int arguments excludes the maximum, so a non-first chest
					// pays 10 to 54 coins.
					if (_firstChest)
					{
						coins = 150;
					}
					else
					{
						coins = UnityEngine.Random.Range(10, 55);
					}

					_saveGame.GetPlayer().Dublon += coins;
					// Recording the collected coins raises the statistic total, so later chests
					// are no longer first.
					_statisticsAdd.Fire("player.collected.dublon", coins);
					_removeSpecial.Fire("Dublon");
					_analytics.Event("special.item.dublon", new Dictionary<string, object> { { "button", "click" } });
					// The impression event is named "vast" for video adverts and "interstitial"
					// otherwise.
					_analytics.Event($"ad.impression.{(advertise == Advertise.Video ? "vast" : "interstitial")}",
						new Dictionary<string, object> { { "placement", "box" } });
					_dublonActive = false;
					_view.SetDublonButton(false);
					_view.ShowItemGet(new ItemAdd(UISupport.GetSprite("coins_chest_01"),
						$"+{coins} {_localization.Get("Dublon", "Name")}"));
					break;
				case AdvertiseResult.Failed:
					_transitions.NoInternet.Fire("NoInternet");
					break;
				// Other results only close the chest popup; _dublonActive stays true, so the
				// countdown keeps running.
				default:
					_view.DublonClose();
					break;
			}
		}

		private void OnPause()
		{
			// Pause is refused only while an activity is in use; swimming or in-game pause do not
			// block it.
			if (_isUseActivity)
			{
				return;
			}

			_state = ScreenState.Pause;
			_screenState.Fire(_state);

			_analytics.Event("ui.open", new Dictionary<string, object> { {"name", "pause.open"} });

			_transitions.Pause.Fire();
		}

		private void OnBackpack()
		{
			if (_isUseActivity || _isSwim || _isPauseInGame)
			{
				return;
			}

			_state = ScreenState.Backpack;
			_screenState.Fire(_state);

			_analytics.Event("ui.open", new Dictionary<string, object> { {"name", "backpack.open"} });
			_transitions.Backpack.Fire("InventoryInfoNEW");
		}

		public void OnCrafting(string item)
		{
			if (_isUseActivity || _isSwim || _isPauseInGame)
			{
				return;
			}

			_state = ScreenState.Crafting;
			_screenState.Fire(_state);

			_analytics.Event("ui.open", new Dictionary<string, object> { {"name", "crafting.open"} });
			_transitions.Crafting.Fire(item);
		}

		public void OnCrafting()
		{
			OnCrafting(string.Empty);
		}

		public void Step()
		{
			_view.ShowMapButton(IsNeedLevelForMap());
			DublonTick();

			// Recomputed every Step; while true, pause, backpack and crafting requests are
			// refused.
			_isUseActivity = _currentLerp != null && _currentLerp.IsUse();
			if (_isUseActivity)
			{
				// Blink hints show only when no screen is open.
				if (_state == ScreenState.None)
				{
					_view.SetBlink(_currentLerp.Check());
				}

				// While held, Press returns a power shown each frame; on the first Step after
				// release, Release runs once and power resets to 0.
				if (_pressed)
				{
					float power = _currentLerp.Press();
					_view.SetPower(power);
					_lastPressed = true;
				}
				else if (_lastPressed)
				{
					_currentLerp.Release();
					_lastPressed = false;
					_view.SetPower(0f);
				}

				// A lerp that stops being actual is told so and dropped.
				if (_currentLerp.IsActual(_opened) == false)
				{
					_currentLerp.NotActual();
					_currentLerp = null;
				}
			}
			else
			{
				// First actual activity in priority order wins; it replaces any other lerp. If
				// none is actual, _activity becomes null and the action icon is left as it was.
				_activity = null;
				foreach (var activity in _activities)
				{
					if (activity.IsActual(_opened) == true)
					{
						_activity = activity;
						if (_currentLerp != null && _activity != _currentLerp)
						{
							_currentLerp.NotActual();
							_currentLerp = null;
						}

						_view.SetAction(activity.Icon);
						if (_state == ScreenState.None)
						{
							_view.SetBlink(activity.Check());
						}

						break;
					}
				}

				// Lerp activities move into _currentLerp and _activity is cleared, so OnPress acts
				// on them at press rather than release.
				if (_activity is IActivityLerp activityLerp)
				{
					_currentLerp = activityLerp;
					_activity = null;
				}
			}
		}

		private void DublonTick()
		{
			if (!_dublonActive)
			{
				return;
			}

			// Shows minutes and seconds left; 95 seconds gives "01:35". Once under one whole
			// second, the offer expires.
			var delta = _dublonTimeOut - DateTime.Now;
			if ((int) delta.TotalSeconds > 0)
			{
				_view.SetDublonTime(string.Format("{0:00}:{1:00}", (int) delta.TotalMinutes, delta.Seconds));
			}
			else
			{
				// Expiry removes the chest item and logs a "fail" button event.
				_removeSpecial.Fire("Dublon");
				_analytics.Event("special.item.dublon", new Dictionary<string, object> { { "button", "fail" } });
				_dublonActive = false;
				_view.SetDublonButton(false);
			}
		}

		private void OnSwimming(bool isSwim)
		{
			// Any swim change cancels the running lerp and clears power, so a held press does not
			// carry over.
			if (_currentLerp != null)
			{
				_currentLerp.NotActual();
				_currentLerp = null;
			}

			_isSwim = isSwim;
			_lastPressed = false;
			_view.SetPower(0f);
		}

		private void OnAction()
		{
		}

		private void OnPress(bool press, PointerEventData eventData)
		{
			if (_isPauseInGame)
			{
				return;
			}
			
			_pressed = press;

			_view.LookTouchpad.OnActivityPresed(eventData, 0.4f);

			// A press acts on the current lerp, while a release acts on a plain activity.
			if (press)
			{
				if (_currentLerp != null)
				{
					_currentLerp.Act();
				}
			}
			else if (_activity != null && _isPauseInGame == false)
			{
				_activity.Act();
			}
		}

		private bool _isPauseInGame;
		private void OnExitGame()
		{
			Debug.Log($"Current state = {_state}");
			// Exit opens only when no screen is open.
			if (_state != ScreenState.None)
				return;

			_transitions.ExitFromGame.Fire();
		}

		public partial class Transitions
		{
			public readonly Acme.Gui.Signals.OpenSignal<PauseManager> Pause;
			public readonly Acme.Gui.Signals.OpenSignal<CraftingManager, string> Crafting;
			public readonly Acme.Gui.Signals.OpenSignal<BackpackManager, string> Backpack;
			/// <summary>
			/// NoInternet and Alert both open the same alert popup window type.
			/// </summary>
			public readonly Acme.Gui.Signals.OpenSignal<AlertAttentionPopupManager, string> NoInternet;
			public readonly Acme.Gui.Signals.OpenSignal<ExitFromGameManager> ExitFromGame;
			public readonly Acme.Gui.Signals.OpenSignal<AlertAttentionPopupManager, string> Alert;

			[Inject]
			public Transitions(WindowsController window)
			{
				Pause = window.Window<PauseManager>();
				Crafting = window.Window<CraftingManager, string>();
				Backpack = window.Window<BackpackManager, string>();
				NoInternet = window.Window<AlertAttentionPopupManager, string>();
				ExitFromGame = window.Window<ExitFromGameManager>();
				Alert = window.Window<AlertAttentionPopupManager, string>();
			}
		}

		public bool IsPaused
		{
			// The controls panel never reports itself paused.
			get { return false; }
		}
	}
}
