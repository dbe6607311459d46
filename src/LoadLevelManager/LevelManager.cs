using LoadLevelManager.Signals;
using UnityEngine.SceneManagement;

namespace LoadLevelManager
{
    /// <summary>
    /// Leaves the current scene for another: fires UnloadLevel (its listeners save and let go of their signals),
    /// then loads the scene. UnloadLevel fires once a scene, however many loads are asked for.
    /// </summary>
    public class LevelManager
    {
        private readonly UnloadLevel _unloadLevel;
        private bool _unloaded;

        public LevelManager(UnloadLevel unloadLevel)
        {
            _unloadLevel = unloadLevel;
        }

        public void LoadScene(string scene)
        {
            if (!_unloaded)
            {
                _unloaded = true;
                _unloadLevel.Fire();
            }
            SceneManager.LoadScene(scene);
        }
    }
}
