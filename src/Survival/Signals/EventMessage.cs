/*
 * Declares a Zenject signal that carries a string and an EventMessageType.
 */
using Survival.Windows;
using Zenject;

namespace Survival.Signals
{
    public class EventMessage : Signal<string, EventMessageType, EventMessage>
    { }
}
