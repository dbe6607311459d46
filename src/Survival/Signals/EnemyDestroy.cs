/*
 * Declares a Zenject signal that carries a single BaseEnemyManager payload.
 */
using DefaultNamespace.Survival.Ai.Enemy;
using Zenject;

namespace Survival.Signals {
	public class EnemyDestroy : Signal<BaseEnemyManager, EnemyDestroy> {
	}
}
