/*
 * Pause and settings window. Showing it counts the opening, pauses the game and pushes the current
 * settings into the view, then requests a fullscreen ad and a bottom banner. Listen records when
 * the window opened and wires the view controls to setting setters. Closing logs the time spent,
 * saves the settings, unpauses and fires back, and every Hide removes the banner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Setting.Models;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Other;
using Survival.Views;
using DG.Tweening;

namespace Survival.Windows
{
    public class PauseManager : AbstractWindowManager
    {
        private readonly UIPauseView _view;
        private readonly OnBack _onBack;
        private readonly GameSettings _settings;
        private readonly LocalizationManager _localization;
        private readonly Installers.Pause _onPause;
        private readonly AnalyticsManager _analytics;
        private readonly BannerController _banner;
        private readonly PaidAdvertise _advertise;
        /// <summary>
        /// Incremented on each Show.
        /// </summary>
        private int _openCount;
        private DateTime _openTime;
        /// <summary>
        /// Tween field held by this window.
        /// </summary>
        private Tween _bannerWait;

        public PauseManager(
            UIPauseView view,
            OnBack onBack,
            GameSettings settings,
            LocalizationManager localization,
            Installers.Pause onPause,
            AnalyticsManager analytics,
            BannerController banner,
            PaidAdvertise advertise)
                : base(view)
        {
            _view = view;
            _onBack = onBack;
            _settings = settings;
            _localization = localization;
            _onPause = onPause;
            _analytics = analytics;
            _banner = banner;
            _advertise = advertise;
        }

        public override void Show()
        {
            _openCount++;

            _onPause.Fire(true);
            _view.SetVibration(_settings.Vibration);
            _view.SetGraphics(_settings.Graphics);
            // The slider works from zero: with a MinSensitivity of m and a setting of s it shows s
            // minus m, and OnSensitivity adds m back.
            _view.SetSensivity(_settings.Sensitivity - GameSettings.MinSensitivity);
            _view.SetVolume(_settings.Volume);
            base.Show();

            // The fullscreen ad is requested after the window is visible; only a Success result is
            // counted as an impression.
            _advertise.Show(Advertise.Fullscreen, OnFullscreenResult);
            _banner.Show(BannerPosition.BottomCenter, BannerPlace.SettingsScreen);
        }

        private void OnSeeAdvFullScreen()
        {
            _analytics.Event("ad.impression.interstitial", new()
            {
                ["placement"] = "settings"
            });
        }

        public override void Hide(Action onComplete)
        {
            _banner.Hide();
            // The banner is hidden before the base hide runs, whatever path triggers it.
            base.Hide(onComplete);
        }

        public override void Listen()
        {
            // Timing starts when the window begins listening, not in Show.
            _openTime = DateTime.Now;
            _view.Listen(OnClose,
                OnVolume,
                OnSensitivity,
                OnLanguage,
                OnVibrate,
                OnGraphics);
        }

        private void OnGraphics()
        {
            // SetGraphics returns the new value, which the view then displays.
            _view.SetGraphics(_settings.SetGraphics());
        }

        private void OnVibrate()
        {
            _view.SetVibration(_settings.SetVibration());
        }

        private void OnClose()
        {
            // Seconds since Listen, rounded by TimeManager and sent as the "Time" parameter.
            string duration = TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);
            Dictionary<string, object> param = new()
            {
                { "Time", duration }
            };
            _analytics.Event("window.look.pause", param);

            // Settings are saved before the game is unpaused and the window is closed.
            _settings.Save();
            _onPause.Fire(false);
            _onBack.Fire();
        }

        private void OnLanguage()
        {
            // The new language is not pushed to the view here.
            _settings.NextLanguage();
        }

        private void OnSensitivity(float value)
        {
            _settings.Sensitivity = value + GameSettings.MinSensitivity;
        }

        private void OnVolume(float value)
        {
            _settings.Volume = value;
        }

        private void OnFullscreenResult(AdvertiseResult result)
        {
            Debug.Log("Interstitial show result=" + result);
            if (result == AdvertiseResult.Success)
            {
                OnSeeAdvFullScreen();
            }
        }
    }
}
