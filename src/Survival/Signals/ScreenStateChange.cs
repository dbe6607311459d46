/*
 * Declares a Zenject signal that carries a single ScreenState payload.
 */
using Survival.Windows;
using Zenject;

namespace Survival.Signals
{
    public class ScreenStateChange : Signal<ScreenState, ScreenStateChange>
    { }
}
