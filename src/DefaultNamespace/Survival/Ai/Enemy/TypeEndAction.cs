namespace DefaultNamespace.Survival.Ai.Enemy
{
    /// <summary>How an enemy's action ended: it picks the next step of the enemy's sequence.</summary>
    public enum TypeEndAction
    {
        Done,
        Fail,
        AddAction
    }
}
