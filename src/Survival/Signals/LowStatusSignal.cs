/*
 * Declares a Zenject signal that carries a bool and a string.
 */
using Zenject;

namespace Survival.Signals
{
    public class LowStatusSignal : Signal<bool, string, LowStatusSignal>
    { }
}
