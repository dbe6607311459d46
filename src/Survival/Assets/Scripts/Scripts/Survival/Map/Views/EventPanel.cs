using System;
using System.Collections;
using Acme.Gui.Abstractions;
using DatabaseV2;
using Other.UISupport;
using Survival.Controllers;
using Survival.MapEvents;
using Things.Models;
using Zenject;
using Survival.Things.Dublon.Controllers;
using Things.Databases;
using Things.Models.Enums;
using UnityEngine;
using UnityEngine.UI;
using Item = Things.Models.Item;

namespace Survival.Map
{
    public partial class EventPanel : AbstractPanel
    {
        private Animator _animTitle;
        private Animator _animEvent;
        private Animator _animDublon;
        private Image[] _required;
        private Image[] _rewards;
        private Gradient _gradient;
        private Text _text;
        private Text _titleText;
        private Text _descriptionText;

        private EventData _currentEvent;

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
            
            if (e == null)
            {
                return;
            }
            
            _currentEvent = e;

            for (int i = 0; i < _required.Length; i++)
            {
                if (e.Required[i] == 0)
                {
                    _required[i].enabled = false;
                }
                else
                {
                    _required[i].enabled = true;
                    _required[i].color = _gradient.Evaluate(100f / e.Required[i]);
                }
            }

            for (int i = 0; i < _rewards.Length; i++)
            {
                Item item = _itemsDB.Get(e.Rewards[i]);
                UISupport.SetSprite(_rewards[i], item.Icon);
            }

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
            StopTimer();
            _tickRoutine = StartCoroutine(Tick());
        }

        private IEnumerator Tick()
        {
            while (true)
            {
                var deltaTime = DateTime.Now - _currentEvent.StartDate;
                var time = deltaTime - TimeSpan.FromMilliseconds(_currentEvent.Time);

                _timer.GetComponent<Text>().text = time.ToString(@"hh\:mm\:ss");
                
                if ((DateTime.Now - _currentEvent.StartDate).TotalMilliseconds >= _currentEvent.Time)
                {
                    _action.Active();
                    _timer.SetActive(false);
                    StopTimer();

                    yield break;
                }
                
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
