/*
 * Extension methods turn plain Action delegates into UnityEvent listeners on Button and Slider,
 * and clear them again in bulk.
 */
using System;
using UnityEngine.UI;

namespace Acme.Helpers
{
    /// <summary>Listening to UI controls with plain actions.</summary>
    public static class UiListenerHelpers
    {
        public static void ListenClick(this Button button, Action onClick)
        {
            // The listener added is a new delegate around onClick, so passing onClick to
            // RemoveListener would not match it; UnlistenAll is how it is removed.
            button.onClick.AddListener(onClick.Invoke);
        }

        public static void ListenClick<T>(this Button button, Action<T> onClick, T value)
        {
            // The value is captured once, here; ListenClick(button, Select, 3) calls Select(3) on
            // every click.
            button.onClick.AddListener(() => onClick(value));
        }

        public static void ListenChange(this Slider slider, Action<float> onChange)
        {
            slider.onValueChanged.AddListener(onChange.Invoke);
        }

        public static void UnlistenAll(this Button button)
        {
            // RemoveAllListeners drops only listeners added from code, not those set in the
            // Inspector.
            button.onClick.RemoveAllListeners();
        }

        public static void UnlistenAll(this Slider slider)
        {
            slider.onValueChanged.RemoveAllListeners();
        }
    }
}
