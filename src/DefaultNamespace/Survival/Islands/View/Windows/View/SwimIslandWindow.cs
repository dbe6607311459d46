/*
 * Swim countdown window shown during island travel. Update shows the time and distance left each
 * frame and runs the close callback once time runs out. The player can cut the trip short through
 * one button: for 10 dublons, or after a full interstitial ad. Pause and Resume push the end time
 * back by the length of the pause.
 */
using System;
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui;
using Acme.Localization.Controllers;
using Save.Models;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Survival.Islands.View.Windows.View
{
    public partial class SwimIslandWindow : MonoBehaviour
    {
        [Zenject.Inject] private PaidAdvertise _advertise;
        [Zenject.Inject] private LocalizationManager _localization;
        [Zenject.Inject] private Boat _boat;
        [Zenject.Inject] private global::Survival.Controllers.PlayerManager _player;
        [Zenject.Inject] private AnalyticsManager _analytics;

        [SerializeField] private GameObject _accelerationForVideo;
        [SerializeField] private GameObject _accelerationForOneCoin;
        [SerializeField] private Text _time;
        [SerializeField] private Text _distance;
        [SerializeField] private global::Survival.Widgets.UI.Button.UISimpleButton _video;

        private Action _onClose;
        private float _timeSwim;
        private float _pauseTime;

        public void SetTxtParameters(float dist, int duration)
        {
            // Stores an absolute end time, current time plus duration in seconds; Update counts
            // down to it.
            _timeSwim = duration + Time.time;
        }

        private void Update()
        {
            var isVideoLoaded = _advertise.IsLoaded(Advertise.Interstitial);
            // The video option is offered only when an interstitial is loaded and the tutorial is
            // done; in all other cases the coin option is shown.
            _accelerationForVideo.SetActive(isVideoLoaded && TutorDone());
            _accelerationForOneCoin.SetActive(!isVideoLoaded || !TutorDone());
            // Whole seconds left, cut toward zero; at 0 or below the trip ends, the close callback
            // runs and listeners are removed.
            var time = (int)(_timeSwim - Time.time);
            if (time <= 0)
            {
                _onClose?.Invoke();
                Unlisten();
                return;
            }

            // For example 125 seconds left shows as 2 minutes 5 seconds; under a minute only
            // seconds are shown.
            var minutes = time / 60;
            var seconds = time % 60;

            if (minutes <= 0)
            {
                _time.text = $"{seconds}{_localization.Get("Time", "Seconds")}";
            }
            else
            {
                _time.text =
                    $"{minutes}{_localization.Get("Time", "Minute")} {seconds}{_localization.Get("Time", "Seconds")}";
            }

            // Distance left is boat speed times seconds left: speed 20 with 30 seconds gives
            // 600.00.
            var dist = _boat.Speed * time;
            _distance.text = $"{dist.ToString("F2")}{_localization.Get("Distance", "Metre")}";
        }

        private bool TutorDone()
        {
            // A missing player record counts as tutorial not done.
            return _player.GetPlayerJson() != null && _player.GetPlayerJson().IsDoneTutorial;
        }

        public void Pause()
        {
            _pauseTime = Time.time;
        }

        public void Resume()
        {
            // Adds the paused span to the end time: paused at 10, resumed at 15, an end time of 40
            // becomes 45.
            _timeSwim = Time.time - _pauseTime + _timeSwim;
        }

        private void Start()
        {
            transform.parent = FindObjectOfType<UIHudController>().transform;
        }

        public void Listen(Action onClose)
        {
            _onClose = onClose;
            _video.Listen(OnVideo);
        }

        private void OnVideo()
        {
            // The coin path is taken when no ad is loaded and the player has at least 10 dublons,
            // or whenever the tutorial is not done; every other case goes to the interstitial.
            if ((!_advertise.IsLoaded(Advertise.Interstitial) && _player.GetPlayerJson().Dublon >= 10) || !TutorDone())
            {
                if (!TutorDone())
                {
                    // During the tutorial the balance is raised to 10 first, so the 10 taken below
                    // cannot push it below zero.
                    if (_player.GetPlayerJson().Dublon < 10)
                    {
                        _player.GetPlayerJson().Dublon = 10;
                    }
                }

                _analytics.Event("coin.button.click");
                _player.GetPlayerJson().Dublon -= 10;
                _onClose.Invoke();
                Unlisten();
            }
            else
            {
                _advertise.Show(Advertise.Interstitial, OnComleteVideo);
            }
        }

        private void OnComleteVideo(AdvertiseResult result)
        {
            // Only a fully watched ad skips the trip; any other result leaves the countdown
            // running.
            if (result != AdvertiseResult.Complete) return;
            OnComplete("vast");
        }

        private void OnComleteFullScreen()
        {
        }

        private void OnComplete(string advType)
        {
            if (_analytics != null)
            {
                _analytics.Event("travel.fast");
                _analytics.Event($"ad.impression.{advType}", new Dictionary<string, object>
                {
                    { "placement", "travel" },
                });
            }
            _onClose?.Invoke();
            Unlisten();
        }

        public void Unlisten()
        {
            _onClose = null;
            // The button reference is checked because Unlisten also runs from Update and the
            // completion paths.
            if (_video != null)
            {
                _video.Unlisten();
            }
        }
    }
}
