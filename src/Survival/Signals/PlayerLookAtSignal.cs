/*
 * Declares a Zenject signal that carries a Vector3 and a float.
 */
using UnityEngine;
using Zenject;

namespace Survival.Signals 
{
	public class PlayerLookAt : Signal<Vector3, float, PlayerLookAt> { }
}
