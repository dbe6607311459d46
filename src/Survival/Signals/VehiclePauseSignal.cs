/*
 * Declares a Zenject signal that carries a string and a float.
 */
using Zenject;

namespace Survival.Signals
{
    public class VehiclePause : Signal<string, float, VehiclePause>
    { }
}
