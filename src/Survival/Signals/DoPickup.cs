/*
 * Signal type carrying a PickableComponent; it adds no members of its own.
 */
using LoadLevelManager;
using Survival.Components;
using Zenject;

namespace Survival.Signals
{
	public class DoPickup : Signal<PickableComponent, DoPickup>
	{
	}
}
