using System;
using System.IO;
using Example;
using game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts the player anew, with its files in a temporary folder.
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Host.Reset();
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(DataPath, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
        }

        // a GameController object with its managers, as the first scene holds it, started
        protected static GameController StartGameController()
        {
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            Host.Frame();
            return gc;
        }

        // texts of the test's own, in place of the shipped strings file
        protected void UseStrings(params string[] lines)
        {
            var folder = Path.Combine(DataPath, "streaming");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "strings_en.txt"), lines);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", folder);
        }

        public void Dispose()
        {
            Host.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
