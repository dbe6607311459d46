/*
 * Declares two Zenject signals, one carrying a string, one a bool.
 */
using Zenject;

namespace Survival.Signals
{
    public class TestSpawnPickable : Signal<string, TestSpawnPickable> {}

    public class TestAdvSwitch : Signal<bool, TestAdvSwitch> {}
}
