namespace Construct.Model
{
    /// <summary>What a construction is, for the support rules: which sections it rests on and which rest on it.</summary>
    public enum SectionType
    {
        Ground,
        Wall,
        Center,
        InWater,
        InWaterConnected,
        AirGround
    }
}
