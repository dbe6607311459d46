namespace Survival.Map
{
    /// <summary>Where the map's camera stands: far over the whole map, or close to a location.</summary>
    public enum CameraShot
    {
        Far,
        Close
    }
}
