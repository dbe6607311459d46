using Construct.Model;

namespace DefaultNamespace.Survival.Ai.Enemy.Interfaces
{
    /// <summary>An enemy's attack on the player or the raft, driven by its BaseEnemyManager.</summary>
    public interface IEnemyAttack : IEnemyAct
    {
        void MeleeAttack(params string[] parameters);
        void StartTimerForNextAttack();
        /// <summary>The raft construction within reach, or null.</summary>
        ConstructionInstance GetNearObject();
    }
}
