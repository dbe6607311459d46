/*
 * Zenject signal carrying a string, an int and a Vector3 position.
 */
using UnityEngine;
using Zenject;

namespace Survival.Signals
{
    public class DamageWithPosition : Signal<string, int, Vector3, DamageWithPosition>
    { }
}
