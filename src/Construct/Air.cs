namespace Construct
{
    /// <summary>Where in the grid a construction stands: on a floor slot, in the middle of a floor, or on an edge
    /// between two floor slots.</summary>
    public enum Air
    {
        Ground,
        Center,
        Wall
    }
}
