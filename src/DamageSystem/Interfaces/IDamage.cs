namespace DamageSystem.Interfaces
{
    /// <summary>Something that takes damage (an enemy's view).</summary>
    public interface IDamage
    {
    }
}
