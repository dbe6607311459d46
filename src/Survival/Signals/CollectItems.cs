/*
 * Zenject signal carrying a station uid, an Item and a count.
 */
using Things.Models;
using Zenject;

namespace Survival.Signals
{
    public class CollectItems : Signal<string, Item, int, CollectItems>
    { }
}
