// Stand-in for Unity (UnityEngine.SceneManagement): scenes are builders that the host registers by name.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }
        public GameObject[] GetRootGameObjects() => EngineLoop.Roots.Where(r => !r.Persistent).ToArray();
    }

    public static class SceneManager
    {
        private static Scene _active;
        private static int _loads;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => EngineLoop.RequestLoad(sceneName);

        /// <summary>
        /// The mode is ignored here, unlike Unity, where Additive keeps the open scenes loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.RequestLoad(sceneName);

        internal static void Activate(string name)
        {
            // buildIndex counts loads here, while in Unity it is the build-settings index.
            _active = new Scene { name = name, buildIndex = _loads++, isLoaded = true };
        }

        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void Unloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        internal static void Reset()
        {
            _active = default;
            _loads = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
