namespace Survival.Map
{
    /// <summary>Marks the world map's markers (MarkerManager: one marker per location).</summary>
    public interface IMap
    {
    }
}
