/*
 * Parameterless signal that makes the interactable manager rebuild its window tree.
 */
using Zenject;

namespace InteractableInterface.Signals
{
   public class UpdateInterfaceTree : Signal<UpdateInterfaceTree>{}
}
