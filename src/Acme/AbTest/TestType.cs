namespace Acme.AbTest
{
    /// <summary>What a running A/B test varies, which tells the game which analytics events carry its group.</summary>
    public enum TestType
    {
        Control,
        InputEvent
    }
}
