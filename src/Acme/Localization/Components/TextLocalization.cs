/*
 * Writes the localized string for the key onto a Text or TMP_Text on the same object. Refresh
 * looks the key up in the LocalizationManager. OnEnable subscribes Refresh to the language-changed
 * signal and OnDisable unsubscribes it, so a disabled label is not updated.
 */
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Acme.Localization.Components
{
    /// <summary>
    /// Shows the text of a localization key on the Text (or TMP_Text) beside it, and shows it again when the
    /// language changes.
    /// </summary>
    public class TextLocalization : MonoBehaviour
    {
        [SerializeField] private string _key;

        /// <summary>
        /// Both injections are optional and stay null when nothing binds them; Refresh then leaves
        /// the authored text untouched.
        /// </summary>
        [Inject(Optional = true)] private LocalizationManager _localization;
        [Inject(Optional = true)] private LocalizationSignal.OnLanguageChanged _onLanguageChanged;

        /// <summary>
        /// Keeps the component from subscribing twice and from unsubscribing when it never
        /// subscribed because the signal was null.
        /// </summary>
        private bool _listening;

        public string Key => _key;

        /// <summary>Shows the text of the key "domain.key".</summary>
        public void Set(string domain, string key)
        {
            // For example, Set("menu", "play") looks up the key "menu.play".
            _key = domain + "." + key;
            Refresh();
        }

        private void OnEnable()
        {
            if (_onLanguageChanged != null && !_listening)
            {
                _onLanguageChanged.Listen(Refresh);
                _listening = true;
            }
            // Refreshing on every enable shows a language change that happened while the object
            // was disabled.
            Refresh();
        }

        private void OnDisable()
        {
            if (!_listening) return;
            _listening = false;
            _onLanguageChanged.Unlisten(Refresh);
        }

        private void Refresh()
        {
            if (_localization == null || string.IsNullOrEmpty(_key)) return;
            var text = _localization.Get(_key);
            // Text wins; TMP_Text is used only when the object has no Text.
            var label = GetComponent<Text>();
            if (label != null)
            {
                label.text = text;
                return;
            }
            var tmp = GetComponent<TMP_Text>();
            if (tmp != null) tmp.text = text;
        }
    }
}
