/*
 * Declares a Zenject signal that carries a single int payload.
 */
using Zenject;

namespace Survival.Signals
{
    public class OpenDropContainer : Signal<int, OpenDropContainer>
    { }
}
