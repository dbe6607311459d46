using LoadLevelManager.Signals;
using UnityEngine.SceneManagement;

namespace LoadLevelManager
{
    /// <summary>Leaves the current scene for another: fires UnloadLevel (its listeners save and let go of their
    /// signals), then loads the scene.</summary>
    public class LevelManager
    {
        private readonly UnloadLevel _unloadLevel;

        public LevelManager(UnloadLevel unloadLevel)
        {
            _unloadLevel = unloadLevel;
        }

        public void LoadScene(string scene)
        {
            _unloadLevel.Fire();
            SceneManager.LoadScene(scene);
        }
    }
}
