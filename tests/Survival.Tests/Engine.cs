using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Survival.Tests
{
    /// <summary>Each test starts from a fresh engine and its own data folder.</summary>
    public static class Engine
    {
        public static string Fresh()
        {
            var folder = Path.Combine(Path.GetTempPath(), "survival-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SURVIVAL_DATA", folder);
            EngineLoop.Reset();
            return folder;
        }
    }
}
