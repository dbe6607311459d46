/*
 * Shows event messages on a fading canvas group. Signals arrive in OnEvent, which stores one
 * current message, writes localized text, and then fades in or schedules a timed hide;
 * screen-state and language changes re-check that message. Start messages persist until a Finish
 * with the same name arrives, while Timer and Status messages hide themselves after _duration.
 * Awake subscribes to all signals, and Dispose, run on level unload, hides the view and
 * unsubscribes.
 */
using System;
using System.Collections;
using Acme.Localization.Signals;
using DG.Tweening;
using LoadLevelManager.Signals;
using Other.UISupport;
using Survival.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.EventsMessage
{
	public partial class EventsMessageView : MonoBehaviour
	{
		[Inject] private LocalizationSignal.OnLanguageChanged _languageChanged;
		[Inject] private UnloadLevel _unloadLevel;
		[Inject] private Survival.Signals.ScreenStateChange _screenStateChange;
		[Inject] private Survival.Signals.EventMessage _eventMessage;
		[Inject] private Acme.Localization.Controllers.LocalizationManager _localizationManager;

		[SerializeField] private Text _text1;
		[SerializeField] private Text _text2;
		[SerializeField] private CanvasGroup _canvasGroup;
		[SerializeField] private float _duration = 3f;

		private Animator _animator;
		private Image _image;
		/// <summary>
		/// The only tracked message; an empty Name means nothing is shown, and OnLanguage and
		/// Finish matching rely on that.
		/// </summary>
		private Message _currentMessage;
		private ScreenState _currentScreenState;
		private Tween _show;
		private Tween _hide;
		/// <summary>
		/// Pending HideAfter coroutine; SetMessage stops it so an older timer cannot hide or clear
		/// a newer message.
		/// </summary>
		private Coroutine _routine;
		private bool _visible;

		private void Awake()
		{
			_animator = GetComponent<Animator>();
			_image = GetComponent<Image>();
			_languageChanged.Listen(OnLanguage);
			_unloadLevel.Listen(Dispose);

			_currentMessage = new Message();
			_screenStateChange.Listen(OnScreenStateChange);
			_eventMessage.Listen(OnEvent);

			// As the last sibling, this view draws on top of the other UI under the same parent.
			gameObject.transform.SetAsLastSibling();
		}

		private void Dispose()
		{
			Hide();
			_languageChanged.Unlisten(OnLanguage);
			_unloadLevel.Unlisten(Dispose);
			_eventMessage.Unlisten(OnEvent);
			_screenStateChange.Unlisten(OnScreenStateChange);
		}

		private void OnLanguage()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			if (_currentMessage.Name == string.Empty)
			{
				return;
			}

			var message = "EventMessage." + _currentMessage.Name;
			_text1.text = _localizationManager.Get(message);
			_text2.text = _localizationManager.Get(message);
		}

		private void OnScreenStateChange(ScreenState screenState)
		{
			_currentScreenState = screenState;
			// Going active brings back a waiting Start message and drops Timer or Status ones; any
			// other state hides the view.
			if (_currentScreenState == ScreenState.Active)
			{
				if (_currentMessage.Type == EventMessageType.Start)
				{
					Show();
				}

				if (_currentMessage.Type == EventMessageType.Timer || _currentMessage.Type == EventMessageType.Status)
				{
					Hide();
				}
			}
			else
			{
				Hide();
			}
		}

		private void ClearMessage()
		{
			_currentMessage.Name = string.Empty;
			_currentMessage.Type = EventMessageType.None;
		}

		private void SetMessage(string name, EventMessageType type)
		{
			if (_routine != null)
			{
				StopCoroutine(_routine);
			}

			_currentMessage.Name = name;
			_currentMessage.Type = type;
		}

		private void OnEvent(string message, EventMessageType type)
		{
			var text = string.Empty;
			switch (type)
			{
				case EventMessageType.Start:
					SetMessage(message, type);
					text = "EventMessage." + _currentMessage.Name;
					SetText1(_localizationManager.Get(text));
					if (_currentScreenState == ScreenState.Active)
					{
						Show();
					}

					break;

				// A Finish for a different name is ignored, so it cannot hide an unrelated Start
				// message.
				case EventMessageType.Finish:
					if (_currentMessage.Name == message)
					{
						Hide();
						ClearMessage();
					}

					break;

				case EventMessageType.Timer:
					// Timer and Status messages never replace a current Start message.
					if (_currentMessage.Type != EventMessageType.Start)
					{
						SetMessage(message, type);
						text = "EventMessage." + _currentMessage.Name;
						SetText1(_localizationManager.Get(text));
						if (_currentScreenState == ScreenState.Active)
						{
							Show();
							// The first call fades in; this one hides after _duration and then
							// empties Name, leaving Type set to Timer.
							Show(_duration, () => { _currentMessage.Name = string.Empty; });
						}
					}

					break;

				case EventMessageType.Status:
					if (_currentMessage.Type != EventMessageType.Start)
					{
						SetMessage(message, type);
						// Status names must contain a dot: for "Hunger.12" the key is
						// "EventMessage.Hunger", and "12" is appended without localization.
						text = "EventMessage." + _currentMessage.Name.Split('.')[0];
						text = _localizationManager.Get(text) + _currentMessage.Name.Split('.')[1];
						_animator.SetTrigger("Appear");
						// On the active screen the text shows with the image background; otherwise
						// only the plain second text shows. The hide is scheduled in either state.
						if (_currentScreenState == ScreenState.Active)
						{
							SetText1(text);
						}
						else
						{
							SetText2(text);
						}

						Show(_duration, () => { _currentMessage.Name = string.Empty; });
					}

					break;
			}
		}

		/// <summary>
		/// Exactly one of the two texts stays enabled, and the image background goes with the
		/// first.
		/// </summary>
		private void SetText1(string text)
		{
			_text2.enabled = false;
			_text1.enabled = true;
			_text1.text = text;
			_image.enabled = true;
		}

		private void SetText2(string text)
		{
			_text1.enabled = false;
			_text2.enabled = true;
			_text2.text = text;
			_image.enabled = false;
		}

		/// <summary>
		/// Kill(true) completes the previous fade before a new 0.5 s fade to full alpha starts.
		/// </summary>
		private bool Show()
		{
			if (_show != null)
			{
				_show.Kill(true);
			}

			_show = UISupport.DoAlpha(_canvasGroup, 1f, 0.5f).OnComplete(() => { _visible = true; });
			return true;
		}

		private void Show(float duration, Action onHide)
		{
			_routine = StartCoroutine(HideAfter(duration, onHide));
		}

		/// <summary>
		/// With _duration 3, the fade-out starts after 3 s and onHide runs at 3.5 s, once the 0.5 s
		/// fade has finished.
		/// </summary>
		private IEnumerator HideAfter(float duration, Action onHide)
		{
			yield return new WaitForSeconds(duration);
			Hide();
			yield return new WaitForSeconds(0.5f);
			if (onHide != null)
			{
				onHide();
			}
		}

		private bool Hide()
		{
			Debug.Log("[UITextMessage] Hide");

			if (_hide != null)
			{
				_hide.Kill(true);
			}

			_hide = UISupport.DoAlpha(_canvasGroup, 0f, 0.5f).OnComplete(() => { _visible = false; });

			return true;
		}

		private partial class Message
		{
			public string Name;
			public EventMessageType Type;

			public Message()
			{
				Name = string.Empty;
				Type = EventMessageType.None;
			}
		}
	}
}
