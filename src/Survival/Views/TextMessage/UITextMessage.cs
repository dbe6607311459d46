/*
 * Shows a single localized text message that fades in and out in response to show and hide
 * signals. Each request is queued as a function, and Update keeps retrying it until it returns
 * true, so requests wait for running fades. Show requests run only while the message is hidden and
 * hide requests only while it is visible, so a queued show and a queued hide alternate instead of
 * overlapping. The last domain and values are kept so a language change can re-localize the text.
 * A level unload hides the message and drops every subscription.
 */
using Survival.Widgets.UI;
using TMPro;
using System.Linq;
using DG.Tweening;
using Other.UISupport;
using Acme.Localization.Signals;
using UnityEngine;
using Zenject;
using LoadLevelManager.Signals;

namespace Survival.Views.TextMessage
{
    public partial class UITextMessage : MonoBehaviour
	{
        [Inject] private LocalizationSignal.OnLanguageChanged _languageChanged;
        [Inject] private UnloadLevel _unloadLevel;
        [Inject] private Survival.Signals.TextMessageSignals _signals;
        [Inject] private Acme.Localization.Controllers.LocalizationManager _localizationManager;

        [SerializeField] private TMP_Text _text;
        [SerializeField] private CanvasGroup _canvasGroup;

        private readonly System.Collections.Generic.Queue<System.Func<bool>> _showQueue = new System.Collections.Generic.Queue<System.Func<bool>>();
        private readonly System.Collections.Generic.Queue<System.Func<bool>> _hideQueue = new System.Collections.Generic.Queue<System.Func<bool>>();
        private string _domain;
        private object[] _values;
        private Tween _show;
        private Tween _hide;
        private bool _visible;

        private void Awake ()
        {
            _languageChanged.Listen(OnLanguage);
            _unloadLevel.Listen(Dispose);

            _signals.Show.Listen(OnShow);
            _signals.Hide.Listen(OnHide);
        }

		private void Dispose()
		{
			// Hide is called directly here rather than queued, and it does nothing unless the
			// message is fully visible.
			Hide();
            _languageChanged.Unlisten(OnLanguage);

            _signals.Show.Unlisten(OnShow);
            _signals.Hide.Unlisten(OnHide);

            _unloadLevel.Unlisten(Dispose);
		}

		private void Start ()
		{
			transform.SetAsLastSibling();
            // Starts transparent with _visible false, so the first queued show can run.
            _canvasGroup.alpha = 0.0f;
		}

        public void SetVisible(bool visible)
        {
            // This sets the text alpha, which is separate from the canvas group alpha that the
            // fades use.
            _text.color = visible ? UnityEngine.Color.white : new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

		private void OnLanguage()
		{
            if (gameObject.activeInHierarchy == false)
			{
				return;
			}

            if (string.IsNullOrEmpty(_domain))
            {
                return;
            }

            if (_values == null)
            {
                return;
            }

            // Re-localizing is skipped when any stored value is null.
            if (_values.Any(value => value == null))
            {
                return;
            }

			if (_text != null && _localizationManager != null)
			{
				_text.text = _localizationManager.GetText(_domain, _values);
			}
		}

        private void OnShow(string domain, object[] values)
        {
            _showQueue.Enqueue(() => Show(domain, values));
        }

        private bool Show(string domain, object[] values)
        {
            // Returning false keeps the request at the head of the queue, and Update retries it
            // each frame.
            if (_visible == true || (_show != null && _show.IsActive()) == true)
            {
                return false;
            }
            _domain = domain;
            _values = values;
            _text.text = _localizationManager.GetText(domain, values);
            // Killing tweens on the canvas group stops any fade-out still running before the
            // fade-in starts.
            _canvasGroup.DOKill();
            _show = _canvasGroup.DoAlpha(1.0f, 0.5f).OnComplete(() => 
            {
                // The hide queue is served only after the 0.5 s fade-in completes.
                _visible = true;
            });

            return true;
        }

        private void OnHide()
        {
            _hideQueue.Enqueue(Hide);
        }

        private bool Hide()
        {
            if (_visible == false || (_hide != null && _hide.IsActive()) == true)
            {
                return false;
            }

            _canvasGroup.DOKill();
            _hide = _canvasGroup.DoAlpha(0.0f, 0.5f).OnComplete(() => 
            {
                // Becoming invisible at the end of the fade-out lets the next queued show run.
                // E.g. show A, show B, then hide gives A in, A out, then B in.
                _visible = false;
            });
            return true;
        }

        private void Update()
        {
            if(_visible && _hideQueue.Count > 0)
            {
                var action = _hideQueue.Peek();
                if(action())
                {
                    _hideQueue.Dequeue();
                }
            }

            if(_visible == false && _showQueue.Count > 0)
            {
                var action = _showQueue.Peek();
                if(action())
                {
                    _showQueue.Dequeue();
                }
            }
        }
    }
}
