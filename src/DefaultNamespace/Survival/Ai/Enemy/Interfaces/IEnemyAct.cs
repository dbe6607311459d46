namespace DefaultNamespace.Survival.Ai.Enemy.Interfaces
{
    /// <summary>What an enemy's moving and attacking parts share: the enemy they act for, their signals and pausing.</summary>
    public interface IEnemyAct
    {
        void SetUid(string uid);
        void Listen();
        void Unlisten();
        void Stop();
        /// <summary>
        /// Every implementation shown ignores a repeated Pause or Resume, so calls need not be
        /// balanced.
        /// </summary>
        void Pause();
        void Resume();
        void StartAnimation(string trigger, System.Action endAnimation = null);
    }
}
