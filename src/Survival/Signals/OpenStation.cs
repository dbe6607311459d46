/*
 * Signal type carrying a UIStationComponent; it adds no members of its own.
 */
using Survival.Components;
using Zenject;

namespace Survival.Signals
{
	public class OpenStation : Signal<UIStationComponent, OpenStation>
	{
	}
}
