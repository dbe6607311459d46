using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>The start: `dotnet run --project host -- &lt;Scene&gt; [frames]` loads the scene as Unity would, runs the
    /// frames and prints the game's log; exits 1 if the game threw.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scene = args.Length > 0 ? args[0] : Scenes.Loading;
            var frames = args.Length > 1 ? int.Parse(args[1]) : 300;
            Scenes.Register();
            SceneManager.LoadScene(scene);
            EngineLoop.Step(frames);
            Console.WriteLine($"[host] {frames} frames run; scene now '{SceneManager.GetActiveScene().name}'; " +
                              $"{EngineLoop.Exceptions.Count} exception(s)");
            return EngineLoop.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
