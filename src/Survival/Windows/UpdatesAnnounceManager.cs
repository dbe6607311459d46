/*
 * Runs the update announcement window. Listen fills the view with localized version, header and
 * body text, wires the close and more buttons, and records the open time. Close reports how long
 * the window was open and fires the back signal. The more button reports and opens the link of the
 * first social network in the localized list.
 */
using Acme.Gui;
using Acme.Gui.Abstractions;
using Acme.Analytics;
using Acme.Localization.Controllers;
using System;
using System.Collections.Generic;
using Survival.Map;
using Survival.Views;

namespace Survival.Windows
{
    public partial class UpdatesAnnounceManager : AbstractWindowManager
    {
        private readonly UIUpdatesAnnounceView _view;
        private readonly Acme.Gui.Signals.OnBack _onBack;
        private readonly LocalizationManager _localization;
        private readonly AnalyticsManager _analytics;
        private readonly SidePanelManager.Settings _settings;
        private DateTime _openTime;

        public UpdatesAnnounceManager(
            UIUpdatesAnnounceView view,
            Acme.Gui.Signals.OnBack onBack,
            LocalizationManager localization, AnalyticsManager analytics, SidePanelManager.Settings settings)
            : base(view)
        {
            _view = view;
            _onBack = onBack;
            _localization = localization;
            _analytics = analytics;
            _settings = settings;
        }

        public override void Listen()
        {
            var version = _localization.Get("GameOver" , "Version");
            var head = _localization.Get("UpdatesAnnounce" , "Header");
            // The Content text is a format string whose {0} receives the application version.
            var body = string.Format(_localization.Get("UpdatesAnnounce" , "Content"), UnityEngine.Application.version);

            _view.Set(version, head, body);
            _view.Listen(OnClose, OnMore);

            // Start of the span that is reported when the window closes.
            _openTime = DateTime.Now;
        }

        private void OnClose()
        {
            // Seconds the window was open, rounded by the time manager before being sent as the
            // Time argument.
            var timeSpent = Other.TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);

            var args = new Dictionary<string, object>();
            args.Add("Time", timeSpent);
            _analytics.Event("window.look.Announce", args);
            _onBack.Fire();
        }

        private void OnMore()
        {
            var socialsStr = _localization.Get("Social.Networks");
            // The networks string is a comma-separated list with empty entries dropped. Only the
            // first id is used, and it must match a social button in the settings.
            var socials = socialsStr.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            var telegram = _settings.SocialButtons.Find(f => f.Id == socials[0]).Url;

            Dictionary<string, object> args;
            args = new Dictionary<string, object>();
            args.Add("url", telegram);
            _analytics.Event("social.click", args);
            UnityEngine.Application.OpenURL(telegram);
        }
    }
}
