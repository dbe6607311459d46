/*
 * Declares a Zenject signal that carries a single ItemAdd payload.
 */
using Survival.Views.PrimitiveView.Models;
using Zenject;

namespace Survival.Signals
{
    public class ScreenMessage : Signal<ItemAdd, ScreenMessage>
    { }
}
