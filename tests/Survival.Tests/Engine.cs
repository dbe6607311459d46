using System;
using System.IO;
using Acme.Ad;
using Acme.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Survival.Tests
{
    /// <summary>Each test starts from a fresh engine and its own data folder, and starts scenes through the host.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each call gives a new 32-character folder under the temp path; this code never deletes
        /// it.
        /// </summary>
        public static string Fresh()
        {
            var folder = Path.Combine(Path.GetTempPath(), "survival-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The variable is process-wide, which is one reason the assembly disables test
            // parallelization.
            Environment.SetEnvironmentVariable("SURVIVAL_DATA", folder);
            EngineLoop.Reset();
            AdSdk.Reset();
            AnalyticsManager.Events.Clear();
            return folder;
        }

        /// <summary>Starts a scene through the host's builders, from a fresh data folder or (fresh: false) again on the
        /// data the last run left, as the player starts the game again; returns the scene's container.</summary>
        public static DiContainer Start(string scene = "Game", bool fresh = true, int frames = 2)
        {
            if (fresh) Fresh();
            else EngineLoop.Reset();
            // The host's builders are registered before the scene loads.
            Host.Scenes.Register();
            return Load(scene, frames);
        }

        /// <summary>Loads a scene (the host's builders already registered) and runs its first frames.</summary>
        public static DiContainer Load(string scene, int frames = 2)
        {
            SceneManager.LoadScene(scene);
            EngineLoop.Step(frames);
            // The result is null when the loaded scene has no SceneContext.
            return UnityEngine.Object.FindObjectOfType<SceneContext>()?.Container;
        }
    }
}
