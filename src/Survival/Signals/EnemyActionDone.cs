/*
 * Declares a Zenject signal that carries a string and a TypeEndAction.
 */
using DefaultNamespace.Survival.Ai.Enemy;
using Zenject;

namespace Survival.Signals {
	public class EnemyActionDone : Signal<string, TypeEndAction, EnemyActionDone> {
	}
}
