/*
 * Signals carrying a window path and component uid to register or unregister a component.
 */
using Zenject;

namespace InteractableInterface.Signals
{
   public class UnregisterInteractable : Signal<string, string, UnregisterInteractable>{}

   public class RegisterInteractable : Signal<string, string, RegisterInteractable>{}
}
