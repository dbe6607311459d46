/*
 * Declares a Zenject signal that carries a single bool payload.
 */
using Zenject;

namespace Survival.Signals
{
    public class BonfireTutorial : Signal<bool, BonfireTutorial>
    { }
}
