/*
 * Drives the panel for the event at the zoomed-in map location. Open looks up the event by
 * location Uid and Refresh fills the view. The start button charges the event's dublon price,
 * starts the event, reschedules the journey push notification and logs analytics. The reward
 * button opens the EventRewardManager window for the same event. Listen must be called before the
 * view's buttons reach OnStartEvent or OnGetReward.
 */
using System;
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Interfaces;
using LocalPushNotification;
using Survival.Controllers;
using Survival.MapEvents;
using Zenject;

namespace Survival.Map
{
    public partial class EventPanelManager : IPanel
    {
        private readonly EventPanel _view;
        private readonly Transitions _transitions;
        private readonly MapEventsManager _events;
        private readonly PlayerManager _player;
        private readonly ILocalization _localization;
        private readonly AnalyticsManager _analyticsManager;
        private readonly LocalPushManager _localPushManager;
        private readonly LocalPushManager.Settings _localPushSetting;
        /// <summary>
        /// The event set by the last Open call. It stays null until Open runs, and both button
        /// handlers read it.
        /// </summary>
        private EventData _active;

        public string Uid => "EventPanel";
        
        public EventPanelManager(
            EventPanel view, 
            Transitions transitions,
            MapEventsManager events,
            PlayerManager player,
            ILocalization localization, AnalyticsManager analyticsManager, LocalPushManager localPushManager, LocalPushManager.Settings localPushSetting)
        {
            _view = view;
            _transitions = transitions;
            _events = events;
            _player = player;
            _localization = localization;
            _analyticsManager = analyticsManager;
            _localPushManager = localPushManager;
            _localPushSetting = localPushSetting;
        }

        public void Attach(UnityEngine.Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen(OnStartEvent, OnGetReward);
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        /// <summary>
        /// MapManager.ZoomIn calls this with the location's Uid, so the location Uid also serves as
        /// the event key here.
        /// </summary>
        public void Open(string value)
        {
            _active = _events.GetEvent(value);
            
            Refresh();
        }

        public void Hide()
        {
            _view.Hide();
        }

        private void OnStartEvent()
        {
            var model = _player.GetPlayerJson();
            // A player who cannot afford the price gets no feedback: the method returns before
            // anything changes.
            if (model.Dublon < _active.DublonPrice)
                return;

            // The price is taken off the model object returned by GetPlayerJson before the event
            // starts, and the view then shows the reduced balance.
            model.Dublon -= _active.DublonPrice;
            
            _events.StartEvent(_active.Uid);
            _view.SetDublon(model.Dublon);
            Refresh();
            
            // The pending push under the Third id is cancelled first, so only the newly scheduled
            // journey reminder stays under that id.
            _localPushManager.CancelPush(LocalPushIDs.Third);
            
            var now = DateTime.Now;
            // EndTime is counted as seconds from DateTime's zero value (year 1), so finish is an
            // absolute time. Its distance from the local now, truncated to whole minutes, becomes
            // the push delay. For example, 90 minutes 40 seconds away gives 90.
            var finish = new DateTime().AddSeconds(_active.EndTime);
            var time = (int)(finish - now).TotalMinutes;
            
            _localPushManager.CreatePushByIndex(LocalPushIDs.Third, _localPushSetting.JourneyPushIndex, time);

            var parameters = new Dictionary<string, object>()
            {
                {"name", _active.Uid}
            };

            _analyticsManager.Event("map.islands.start", parameters);
        }

        private void OnGetReward()
        {
            _transitions.EventReward.Fire(_active.Uid);
        }

        /// <summary>
        /// Does nothing until Open has set an event. The last SetEvent argument is true only while
        /// no event is running.
        /// </summary>
        private void Refresh()
        {
            if (_active == null)
                return;
            
            _view.SetEvent(
                _localization.Get($"{_active.Uid}.Name"),
                _localization.Get($"{_active.Uid}.Description"),
                _events.GetEvent(_active.Uid),
                !_events.IsEventStarted());
            
            // A new player always sees 0 dublons here, whatever the stored model holds.
            _view.SetDublon(_player.IsNewPlayer ? 0 : _player.GetPlayerJson().Dublon);
        }

        public partial class Transitions
        {
            public readonly OpenSignal<EventRewardManager, string> EventReward;

            /// <summary>
            /// Zenject builds this through WindowsController. EventReward opens the reward window
            /// and passes it an event Uid string.
            /// </summary>
            [Inject]
            public Transitions(Acme.Gui.Controllers.WindowsController window)
            {
                EventReward = window.Window<EventRewardManager, string>();
            }
        }
    }
}
