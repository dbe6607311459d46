using Zenject;

namespace Acme.Localization.Signals
{
    /// <summary>The localization's signals (declare them in each scene that binds LocalizationManager).</summary>
    public static class LocalizationSignal
    {
        /// <summary>The language changed: texts read again.</summary>
        public class OnLanguageChanged : Signal<OnLanguageChanged>
        {
        }
    }
}
