using System;
using System.IO;
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts the player anew, with its files in a temporary folder.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// A new folder for each test keeps one test's saved files out of the next.
        /// </summary>
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        // what the game's code threw inside the engine's calls, which the engine only logs, and the sounds it played
        // that the sound config lacks
        private readonly System.Collections.Generic.List<string> _exceptions = new System.Collections.Generic.List<string>();

        protected GameTest()
        {
            Host.Reset();
            // a new start of the player: the game's static state too
            typeof(Panel).GetProperty(nameof(Panel.SomePanelOpened)).SetValue(null, false);
            CMainMenuScene.OpenExtrasOnLoad = false;
            // Exceptions caught here fail the test in Dispose.
            Application.logMessageReceived += OnLog;
            Directory.CreateDirectory(DataPath);
            // The game's files go under DataPath/persistent, so profiles saved by SavedProfile
            // survive Host.Reset within the test.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(DataPath, "persistent"));
            // The shipped strings are used unless a test calls UseStrings.
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
        }

        // a GameController object with its managers, as the first scene holds it, started
        protected static GameController StartGameController()
        {
            // No scene is loaded here, only the controller and its managers.
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            Host.Frame();
            return gc;
        }

        // the GameController object of the first scene, then the main menu loaded and started
        protected static GameController StartMainMenu() => StartScene(StartScenes.MainMenu);

        // the GameController object of the first scene, then the given scene loaded and started
        protected static GameController StartScene(string scene)
        {
            // Scenes are registered before one is loaded by name.
            StartScenes.Register();
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            Host.LoadScene(scene);
            Host.Frame();
            return gc;
        }

        protected static void PointerEnter(string path) =>
            ExecuteEvents.Execute(Find<Transform>(path).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);

        protected static void PointerExit(string path) =>
            ExecuteEvents.Execute(Find<Transform>(path).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);

        // profiles saved by an earlier run of the game; the last is the one used last, and gets the stats given
        protected static void SavedProfiles(params string[] names) => SavedProfile(names, new LevelStatistics[0]);

        protected static void SavedProfile(string[] names, params LevelStatistics[] stats) =>
            SavedProfile(gc =>
            {
                foreach (var level in stats)
                    gc.Profile.SetLevelStats(level.LevelNumber, level);
            }, names);

        // profiles saved by an earlier run of the game; the last is the one used last, and was left as given
        protected static void SavedProfile(Action<GameController> leftAs, params string[] names)
        {
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            foreach (var name in names)
                gc.GetProfileManager().CreateProfile(name);
            leftAs(gc);
            // Quitting before the reset leaves the profiles on disk for the next start, as a real
            // earlier run would.
            Host.Quit();
            Host.Reset();
        }

        // an object of the active scene by its path from the root, inactive ones too
        protected static T Find<T>(string path)
        {
            // The first part names a root object and the rest is a path below it. Transform.Find
            // reaches inactive children too.
            var parts = path.Split('/', 2);
            // First throws when the scene has no root of that name.
            var root = SceneManager.GetActiveScene().GetRootGameObjects().First(g => g.name == parts[0]).transform;
            return (parts.Length == 1 ? root : root.Find(parts[1])).GetComponent<T>();
        }

        protected static bool IsActive(string path) => Find<Transform>(path).gameObject.activeInHierarchy;

        // the player clicks the object, and a frame goes by
        protected static void Click(string path)
        {
            ExecuteEvents.Execute(Find<Transform>(path).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Host.Frame();
        }

        // frames go by until the scene is the active one
        protected static void WaitFor(string scene) => Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 200));

        // the player presses and lets go of a key, a frame each
        protected static void PressKey(KeyCode key)
        {
            Host.PressKey(key);
            Host.Frame();
            Host.ReleaseKey(key);
            Host.Frame();
        }

        protected static void TypeName(string name)
        {
            var input = Find<InputField>("Canvas/profiles_panel/create_panel/name_input");
            // The field is cleared so the typed name replaces any text already in it.
            input.text = "";
            input.Type(name);
        }

        // texts of the test's own, in place of the shipped strings file
        protected void UseStrings(params string[] lines)
        {
            var folder = Path.Combine(DataPath, "streaming");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "strings_en.txt"), lines);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", folder);
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            // Sounds missing from the config only log a message, so they are caught by its text.
            if (type == LogType.Exception || message.StartsWith("No sound named"))
                _exceptions.Add(message);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Assert.True(_exceptions.Count == 0, string.Join("\n", _exceptions));
            Host.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
            // Files still held open may stop the delete. The folder is then left in the temp
            // folder, and the test is not failed for it.
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
