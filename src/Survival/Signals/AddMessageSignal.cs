/*
 * Declares a Zenject signal that carries two string values.
 */
using Zenject;

namespace Survival.Signals
{
    public class AddMessage : Signal<string, string, AddMessage>{}
}
