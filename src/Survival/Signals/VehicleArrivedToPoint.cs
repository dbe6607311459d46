/*
 * Declares a Zenject signal that carries a string and an int.
 */
using Zenject;

namespace Survival.Signals
{
    public class VehicleArrivedToPoint : Signal<string, int, VehicleArrivedToPoint>
    { }
}
