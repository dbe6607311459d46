/*
 * Declares a Zenject signal that carries a single bool payload.
 */
using Zenject;

namespace Survival.Signals
{
    public class Swimming : Signal<bool, Swimming>
    { }
}
