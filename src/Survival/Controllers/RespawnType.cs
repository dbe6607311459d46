namespace Survival.Controllers
{
    /// <summary>How a dead player comes back: not yet, for dublons, by video, or as a new game.</summary>
    public enum RespawnType
    {
        /// <summary>
        /// None on a dead player sends Load to the GameOver scene; any other value respawns.
        /// </summary>
        None,
        Dublon,
        Video,
        NewGame
    }
}
