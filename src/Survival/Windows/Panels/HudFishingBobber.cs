/*
 * Drives the fishing bobber HUD: OnFishing activates the view's animation, and the view reports
 * taps and the catch window through callbacks that are re-raised as events. Players with fewer
 * than two caught fish get the first-fishing animation until a successful catch. Starting to swim
 * deactivates the bobber.
 */
using Acme.Gui.Interfaces;
using Statistics;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
	public partial class HudFishingBobber : IHud, IPanel
	{
		private readonly UIFishingBobber _view;
		private readonly Swimming _onSwimming;

		private bool _firstFishing;
		private bool _isFishing;

		/// <summary>The bobber was tapped: whether in time to catch.</summary>
		public event System.Action<bool> OnClickAction;

		/// <summary>Each frame while fishing: whether a tap now would catch.</summary>
		public event System.Action<bool> OnCatchAction;

		public HudFishingBobber(UIFishingBobber view, Swimming onSwimming, StatisticsManager statisticsManager)
		{
			// Empty handlers let the events be invoked without null checks.
			OnClickAction = (a) => { };
			OnCatchAction = (a) => { };

			_view = view;
			_onSwimming = onSwimming;
			// A statistic value of 0 or 1 fish caught turns on the first-fishing animation.
			if ((int) statisticsManager.Get("player.fishCaught") < 2)
				_firstFishing = true;
		}

		public string Uid
		{
			get { return "FishingBobber"; }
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
			_view.Listen(OnClick, OnCatch);
			_onSwimming.Listen(OnSwimming);
		}

		private void OnSwimming(bool isSwim)
		{
			if (isSwim)
				Deactivate();
		}

		public void Deactivate()
		{
			_isFishing = false;
			_view.Deactivate();
		}

		public void OnFishing()
		{
			// Repeat calls while already fishing are ignored.
			if (!_isFishing)
			{
				_isFishing = true;
				if (!_firstFishing)
				{
					_view.Activate();
					_view.StartAnimate();
				}
				else
				{
					_view.Activate();
					_view.FirstFishingAnimate();
				}
			}
		}

		public void Act()
		{
			_view.OnClick();
		}

		private void OnClick(bool result)
		{
			// Any tap ends the fishing round, and only a successful one clears the first-fishing
			// state.
			_isFishing = false;
			OnClickAction.Invoke(result);
			if(result && _firstFishing)
				_firstFishing = false;
		}

		private void OnCatch(bool cond)
		{
			OnCatchAction.Invoke(cond);
		}

		public void Unlisten()
		{
			Deactivate();
			_view.Unlisten();
			try
			{
				// A ZenjectException from this unsubscribe is swallowed, so teardown still
				// finishes.
				_onSwimming.Unlisten(OnSwimming);
			}
			catch (ZenjectException) { }
		}
	}
}
