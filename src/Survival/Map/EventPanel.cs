/*
 * Map panel that shows a map event: title and description, required-level icons, reward icons and
 * one of three states for the action button. SetEvent fills the panel and picks the state from
 * whether the event has started and whether travel is allowed. A started event while travel is
 * blocked runs a per-frame countdown coroutine that swaps the timer for the reward button at the
 * event's end. SetDublon refreshes the coin display and opens or closes the action button against
 * the current event's price.
 */
using System;
using System.Collections;
using Acme.Gui.Abstractions;
using Other.UISupport;
using Survival.Controllers;
using Survival.MapEvents;
using Survival.Widgets.UI.Button;
using Things.Models;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Item = Things.Models.Item;

namespace Survival.Map
{
    public partial class EventPanel : AbstractPanel
    {
        [SerializeField] private Animator _animTitle;
        [SerializeField] private Animator _animEvent;
        [SerializeField] private Animator _animDublon;
        [SerializeField] private Image[] _required;
        [SerializeField] private Image[] _rewards;
        [SerializeField] private Gradient _gradient;
        [SerializeField] private Text _text;
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _descriptionText;
        [SerializeField] private UIDublonButton _action;
        [SerializeField] private UISimpleButton _getReward;
        [SerializeField] private GameObject _timer;
        [SerializeField] private GameObject _closed;
        [SerializeField] private UIDublonView _dublonView;

        [Inject] private Items _itemsDB;

        private EventData _currentEvent;
        private Coroutine _tickRoutine;

        public void Listen(Action onStartEvent, Action onGetReward)
        {
            _action.Listen(onStartEvent);
            _getReward.Listen(onGetReward);
        }


        public void Unlisten()
        {
            _action.Unlisten();
            _getReward.Unlisten();
        }

        public void SetEvent(string title, string description, EventData e, bool canTravel)
        {
            _titleText.text = title;
            _descriptionText.text = description;
            _animTitle.SetBool("IsEnabled", true);
            
            // With no event only the title and description change; _currentEvent, the icons and
            // the button states stay as they were.
            if (e == null)
            {
                return;
            }
            
            _currentEvent = e;

            // e.Required must have at least as many entries as _required. A value of 0 hides the
            // icon; any other value is read as a percent and picks a gradient colour, e.g. 50
            // samples the gradient at 0.5.
            for (int i = 0; i < _required.Length; i++)
            {
                if (e.Required[i] == 0)
                {
                    _required[i].enabled = false;
                }
                else
                {
                    _required[i].enabled = true;
                    _required[i].color = _gradient.Evaluate(e.Required[i] / 100f);
                }
            }

            // Each reward slot needs a matching id in e.Rewards that the items database resolves.
            for (int i = 0; i < _rewards.Length; i++)
            {
                Item item = _itemsDB.Get(e.Rewards[i]);
                UISupport.SetSprite(_rewards[i], item.Icon);
            }

            // A started event while travel is allowed matches none of these branches, so the
            // widgets keep their previous state.
            if (e.IsStart && !canTravel)
            {
                _action.Deactive();
                _timer.SetActive(true);
                _closed.SetActive(false);
                _getReward.gameObject.SetActive(false);
                StartTimer();
            }
            else if (!e.IsStart && canTravel == true)
            {
                _action.Active();
                _timer.SetActive(false);
                _closed.SetActive(false);
                _getReward.gameObject.SetActive(false);
                StopTimer();
            }
            else if (!e.IsStart && !canTravel)
            {
                _action.Deactive();
                _timer.SetActive(false);
                _closed.SetActive(true);
                _getReward.gameObject.SetActive(false);
                StopTimer();
            }
            
            _animEvent.SetBool("IsEnabled", true);
            _animDublon.SetBool("IsEnabled", true);
        }

        public void Hide()
        {
            _animTitle.SetBool("IsEnabled", false);
            _animEvent.SetBool("IsEnabled", false);
            _animDublon.SetBool("IsEnabled", false);
        }

        private void StartTimer()
        {
            // Stops a running countdown first so that only one coroutine ticks.
            StopTimer();
            _tickRoutine = StartCoroutine(Tick());
        }

        private IEnumerator Tick()
        {
            while (true)
            {
                // The event keeps its end (EndTime, seconds from DateTime's zero): the time left shows until then.
                var time = DateTime.Now - new DateTime().AddSeconds(_currentEvent.EndTime);

                // The difference stays negative until the end time. The custom format prints no
                // sign and no days, so 30 seconds before the end it reads 00:00:30.
                _timer.GetComponent<Text>().text = time.ToString(@"hh\:mm\:ss");
                
                // Once the end is reached the reward button replaces the timer and the coroutine
                // stops itself.
                if (time >= TimeSpan.Zero)
                {
                    _getReward.gameObject.SetActive(true);
                    _timer.SetActive(false);
                    StopTimer();

                    yield break;
                }
                
                // Waits one frame, so the text refreshes every frame.
                yield return null;
            }
        }

        private void StopTimer()
        {
            if (_tickRoutine != null)
            {
                StopCoroutine(_tickRoutine);
            }
        }

        public void SetDublon(int dublon)
        {
            _dublonView.SetDublon(dublon);
            
            if (_currentEvent == null)
            {
                return;
            }

            // e.g. with a price of 10, 9 coins close the button, while 10 or more open it.
            if (dublon < _currentEvent.DublonPrice)
            {
                _action.Close(_currentEvent.DublonPrice);
            }
            else
            {
                _action.Open(_currentEvent.DublonPrice);
            }
        }
    }
}
