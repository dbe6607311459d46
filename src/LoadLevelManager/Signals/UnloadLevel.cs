using Zenject;

namespace LoadLevelManager.Signals
{
    /// <summary>Fired before the current scene is left.</summary>
    public class UnloadLevel : Signal<UnloadLevel>
    {
    }
}
