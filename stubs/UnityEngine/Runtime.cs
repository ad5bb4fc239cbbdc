// Stand-in for the Unity engine (not Unity's code): time, input, application paths, screen, player prefs, logging,
// cursor and the attributes the scripts carry. Time and input follow the frames the host's part runs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// deltaTime is dt times timeScale with no upper cap, unlike Unity, which limits it to
        /// Time.maximumDeltaTime.
        /// </summary>
        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            timeSinceLevelLoad += deltaTime;
            frameCount++;
        }

        // the frame count goes on, as scripts keep frame numbers in static fields
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Released = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        /// <summary>
        /// Has a public setter here, unlike Unity, where mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Pressed.Add(key);
            else s_Released.Add(key);
        }

        internal static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (var k in s_Pressed)
            {
                s_Down.Add(k);
                s_Held.Add(k);
            }
            foreach (var k in s_Released)
            {
                s_Up.Add(k);
                s_Held.Remove(k);
            }
            s_Pressed.Clear();
            s_Released.Clear();
        }

        internal static void EndFrame() { }

        internal static void Reset()
        {
            s_Held.Clear(); s_Pressed.Clear(); s_Released.Clear(); s_Down.Clear(); s_Up.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool anyKey => s_Held.Count > 0;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every message logged through Debug.</summary>
        public static event LogCallback logMessageReceived;

        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool IsQuitting { get; private set; }

        // "UNITY_PERSISTENT_DATA_PATH" and "UNITY_STREAMING_ASSETS_PATH" move the folders (tests use a temporary one)
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory;

        // the player quits at the end of the frame, telling every behaviour first
        public static void Quit() => IsQuitting = true;

        internal static void Reset() => IsQuitting = false;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// A fixed 1920x1080 at 60 Hz whatever SetResolution was given, and resolutions lists only
        /// this one mode, unlike Unity, which lists every mode the display supports.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }

        internal static void Reset() => SetResolution(1920, 1080, true);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only, so values are lost when the process ends and Save does nothing,
        /// unlike Unity, which stores them on disk or in the registry.
        /// </summary>
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetString(string key, string value) => s_Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();
        public static void Save() { }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Application.Log(text, Environment.StackTrace, type);
            // Plain Log messages reach only logMessageReceived; warnings, errors, asserts and
            // exceptions also go to standard error, unlike a Unity player, whose log file takes
            // every type.
            if (type != LogType.Log)
                Console.Error.WriteLine($"[{type}] {text}");
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is dropped here, unlike Unity, which uses it to link the message to
        /// that object in the Console.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static Texture2D CurrentTexture { get; private set; }
        public static Vector2 CurrentHotspot { get; private set; }

        /// <summary>
        /// Only records the texture and hotspot in CurrentTexture and CurrentHotspot; the mode is
        /// ignored and no cursor on screen changes, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode)
        {
            CurrentTexture = texture;
            CurrentHotspot = hotspot;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public MultilineAttribute() { }
        public MultilineAttribute(int lines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct Update { }
}
