/*
 * The map side panel. At construction it keeps only the social buttons whose ids appear in the
 * localized "Social.Networks" string. Listen wires the settings window, the raft signal and a
 * social handler to the view. A social click is logged, then its URL is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization;
using Acme.Localization.Interfaces;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public partial class SidePanelManager : IPanel
    {
        private readonly SidePanel _view;
        private readonly Transitions _transitions;
        private readonly AnalyticsManager _analytics;

        [Inject]
        public SidePanelManager(
            SidePanel view, 
            Settings settings, 
            Transitions transitions, 
            AnalyticsManager analytics, ILocalization localization)
        {
            _view = view;
            _transitions = transitions;
            _analytics = analytics;

            // Contains does a substring test on this string, so a localized value of "fb,tw" keeps
            // the buttons with Id "fb" and "tw" and drops the others.
            string socials = localization.Get("Social.Networks");

            _view.Construct(settings.SocialButtons
                .Where(button => socials.Contains(button.Id))
                .ToList());
        }
        
        public string Uid => "SidePanel";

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
            // Fire methods are passed directly, so the view's buttons open the pause window or
            // raise the Raft signal without going through this class.
            _view.Listen(_transitions.Settings.Fire, _transitions.Raft.Fire, OnSocial);
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        public void AllowBack()
        {
            _view.SetBack(true);
        }

        public void DisallowBack()
        {
            _view.SetBack(false);
        }

        public void ShowMessage()
        {
            _view.Message();
        }

        private void OnSocial(SocialButton.Settings settings)
        {
            _analytics.Event("social.click", new Dictionary<string, object>
            {
                {"url", settings.Id}
            });
            // The click is logged first, so the analytics event is sent before the browser or app
            // opens.
            Application.OpenURL(settings.Url);
        }
        
        public partial class Transitions
        {
            public readonly OpenSignal<PauseManager> Settings;
            public readonly MapSignals.Raft Raft;

            /// <summary>
            /// Settings opens the PauseManager window, and Raft is the injected map signal itself.
            /// </summary>
            [Inject]
            public Transitions(WindowsController window, MapSignals.Raft raft)
            {
                Raft = raft;
                Settings = window.Window<PauseManager>();
            }
        }
        
        [Serializable]
        public partial class Settings
        {
            /// <summary>
            /// The full list of social buttons that can be shown. The constructor filters it.
            /// </summary>
            public List<SocialButton.Settings> SocialButtons;
        }
    }
}
