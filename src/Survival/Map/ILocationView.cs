namespace Survival.Map
{
    /// <summary>Marks the view of one location on the world map (the raft, the islands, the temple, ...).</summary>
    public interface ILocationView
    {
    }
}
