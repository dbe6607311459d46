/*
 * Declares a Zenject signal that carries no payload at all.
 */
using Zenject;

namespace Survival.Signals
{
    public class ItemCrafted : Signal<ItemCrafted>
    { }
}
