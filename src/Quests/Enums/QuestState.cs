namespace Quests.Enums
{
    /// <summary>Where a started quest stands: awoken (shown), started (seen by the player), its conditions met,
    /// its reward taken.</summary>
    public enum QuestState
    {
        /// <summary>
        /// HudQuestManager highlights Awake and Finished quests, shades Start quests and drops Done
        /// ones.
        /// </summary>
        Awake,
        Start,
        Finished,
        Done
    }
}
