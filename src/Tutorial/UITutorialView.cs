/*
 * Steps through a fixed sequence of tutorial elements on the first game launch. Awake sets the
 * static IsStart flag only when statistics record no earlier launch. Listen subscribes to
 * step-done signals, and StartTutorial shows the background and the current element with its
 * message. When a step-done uid matches the shown element, that element is hidden, logged as
 * complete and followed by the next one. After the last element, the flag clears, the subscription
 * ends and the background hides.
 */
using System.Collections;
using Acme.Analytics;
using Acme.Helpers;
using Statistics;
using Survival.Signals;
using UnityEngine;

namespace Tutorial
{
    public partial class UITutorialView : MonoBehaviour
    {
        [SerializeField] private UITutorialElement[] _tutorial = new UITutorialElement[0];
        [SerializeField] private GameObject _background;

        [Zenject.Inject] private StatisticsManager _statistics;
        [Zenject.Inject] private TutorialStepDone _stepDone;
        [Zenject.Inject] private TextMessageSignals _textMessage;
        [Zenject.Inject] private AnalyticsManager _analytics;

        private UITutorialElement _currentElement;
        private int _currentIndex;
        private bool _listen;

        /// <summary>
        /// Static, so other code can check whether the first-run tutorial is running without
        /// holding this view.
        /// </summary>
        public static bool IsStart{ get; private set; }

        private void Awake()
        {
            if (_statistics.Get("player.gameLaunch") > 0 || _statistics.GetGlobalEntry("player.gameLaunch") != null)
                IsStart = false;
            else
                IsStart = true;
        }

        private IEnumerator TestStart()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            _stepDone.Fire("Look");
        }

        private void Start()
        {
            transform.SetAsLastSibling();
        }

        public void Listen()
        {
            // Subscribes at most once, only on a first run and only before any step has been
            // passed.
            if (_listen || !IsStart || _currentIndex != 0) return;
            _stepDone.Listen(Next);
            _listen = true;
        }
        
        public void StartTutorial()
        {
            _background.Activate();
            StartTutorial(_currentIndex);
        }
        
        private void Next(string uid)
        {
            // Uids that do not match the shown element are ignored, so steps must be completed in
            // order.
            if (_currentElement.Uid == uid)
            {
                _currentElement.Deactivate();
                
                var parameters = new System.Collections.Generic.Dictionary<string, object>();
                parameters.Add("name", _currentElement.Uid);
                _analytics.Event("tutorial.event.complete", parameters);
                
                _currentElement = null;
                _textMessage.Hide.Fire();
                
                // _currentElement is cleared first because StartTutorial returns early while an
                // element is still shown.
                StartTutorial(++_currentIndex);
            }
        }

        private void StartTutorial(int index)
        {
            if (index < _tutorial.Length)
            {
                // Stops a repeated StartTutorial call from replacing the element already shown.
                if (_currentElement != null) return;
                
                _currentElement = _tutorial[index];
                _currentElement.Activate();
                // The message key is "Tutorial." followed by the element's uid.
                _textMessage.Show.Fire($"Tutorial.{_currentElement.Uid}", null);
                
                var parameters = new System.Collections.Generic.Dictionary<string, object>();
                parameters.Add("name", _currentElement.Uid);
                _analytics.Event( "tutorial.event.start", parameters);
            }
            else
            {
                IsStart = false;
                _stepDone.Unlisten(Next);
                _background.Deactivate();
            }
        }	
    }
}
