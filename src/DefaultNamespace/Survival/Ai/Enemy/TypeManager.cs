namespace DefaultNamespace.Survival.Ai.Enemy
{
    /// <summary>The kind of enemy, which picks the manager EnemyFabric gives it.</summary>
    public enum TypeManager
    {
        Shark,
        ZombieTutorial,
        ZombieSwimmer,
        ZombieSwimmerOnRaft,
        ZombieCommando,
        ZombieCommandoOnRaft,
        ZombieSoldier
    }
}
