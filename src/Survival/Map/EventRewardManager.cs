/*
 * Runs the reward window for a finished map event. Open stores the event, and Listen then rolls
 * one amount for each reward item, capped at the item's stack size, and shows it in a numbered
 * view slot. Take puts the rolled items into the container, finishes the event, saves the player
 * and goes back. Double first plays a rewarded video and, only when it completes, doubles every
 * amount up to its stack size and then takes.
 */
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Survival.Controllers;
using Survival.MapEvents;
using Survival.Views.UIPanels;
using Things.Models;
using Containers.Controllers;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public partial class EventRewardManager : AbstractWindowManager, IOpen<string>
    {
        private readonly UIRewardView _view;
        private readonly MapEventsManager _eventsManager;
        private readonly PlayerManager _playerManager;
        private readonly PaidAdvertise _advertise;
        private readonly AnalyticsManager _analytics;
        private readonly Items _itemsDb;
        private readonly StackContainer _container;
        private readonly OnBack _onBack;
        private readonly AnalyticsManager _analyticsManager;
        /// <summary>
        /// Holds the rolled rewards in the same order as the view slots, so OnComplete can update
        /// slot i from element i.
        /// </summary>
        private readonly List<Ingredient> _rewards;
        private EventData _currentEvent;

        public EventRewardManager(
            UIRewardView view, 
            MapEventsManager eventsManager, 
            PlayerManager playerManager, 
            PaidAdvertise advertise,
            AnalyticsManager analytics,
            Items itemsDB,
            StackContainer container,
            OnBack onBack, AnalyticsManager analyticsManager) : base(view)
        {
            _rewards = new List<Ingredient>();
            _eventsManager = eventsManager;
            _playerManager = playerManager;
            _advertise = advertise;
            _analytics = analytics;
            _itemsDb = itemsDB;
            _container = container;
            _onBack = onBack;
            _analyticsManager = analyticsManager;
            _view = view;
        }
		
        /// <summary>
        /// Relies on Open having set _currentEvent. The list is cleared on every Listen, so each
        /// time the window is shown the amounts are rolled again.
        /// </summary>
        public override void Listen()
        {
            _rewards.Clear();
            
            int count = 0;
            foreach (var reward in _currentEvent.Rewards)
            {
                var item = _itemsDb.Get(reward);
                // Every amount is at least 1 plus the random roll, then capped. For example, a
                // roll of 3 with a stack size of 2 gives 2.
                int amount = 1 + _eventsManager.GetRandomAmount();
                amount = Mathf.Min(amount, item.StackSize);
                
                _rewards.Add(new Ingredient
                {
                    Thing = new ThingType(reward),
                    Item = item,
                    Amount = amount
                });
                
                // The slot index counts up from 0 in the order of the event's rewards.
                _view.SetReward(count++, item.Icon, amount.ToString());
            }
			
            _view.Listen(OnTake, OnDouble);
            _view.SetDublon(_playerManager.GetPlayerJson().Dublon);
        }
		
        public override void Unlisten()
        {
            _view.Unlisten();
        }
		
        private void OnDouble()
        {
			_advertise.Show(Advertise.Video, OnCompleteVideo);
		}
        
        private void OnCompleteVideo(AdvertiseResult result)
        {
            // Any result other than Complete leaves the rewards as they are and the window open.
            if (result != AdvertiseResult.Complete)
                return;
            
            OnComplete(result, Advertise.Video);
        }

        /// <summary>
        /// Doubling is clamped to the stack size, so an amount of 3 with a stack size of 5 becomes
        /// 5, not 6. OnTake then runs at once, so the doubled amounts are granted and the window
        /// closes.
        /// </summary>
        private void OnComplete(AdvertiseResult result, Advertise advertise)
        {
            int count = 0;
            foreach (var reward in _rewards)
            {
                reward.Amount = Mathf.Min(reward.Amount * 2, reward.Item.StackSize);
                _view.SetReward(count++, reward.Item.Icon, reward.Amount.ToString());
            }

            _analyticsManager.Event("map.islands.double");
            
            // The impression event is named "vast" for video ads and "interstitial" for anything
            // else.
            _analytics.Event("ad.impression." + (advertise == Advertise.Video ? "vast" : "interstitial"), new Dictionary<string, object>
            {
                {"placement", "islands"}
            });

            OnTake();
        }
        
        /// <summary>
        /// The items are put into the container and the event is finished before Save runs, and the
        /// window closes last through the back signal.
        /// </summary>
        private void OnTake()
        {
            foreach (var reward in _rewards)
            {
                _container.Put(reward.Thing, reward.Amount);
            }
            
            _eventsManager.FinishEvent(_currentEvent.Uid);
            _playerManager.Save();

            _analyticsManager.Event("map.islands.done", new Dictionary<string, object>
            {
                {"name", _currentEvent.Uid}
            });
            _onBack.Fire();
        }

        /// <summary>
        /// Must be called before Listen, because Listen reads the event stored here.
        /// </summary>
        public void Open(string value)
        {
            _currentEvent = _eventsManager.GetEvent(value);
        }
    }
}
