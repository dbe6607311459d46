/*
 * Declares a Zenject signal that carries a single string payload.
 */
using Zenject;

namespace Survival.Signals
{
    public class BuildComplete: Signal<string, BuildComplete>
    { }
}
