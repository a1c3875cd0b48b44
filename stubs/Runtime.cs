// Stand-in for the engine's runtime services: Time, Input, Screen, Cursor, PlayerPrefs,
// Application, SceneManager, Debug, SystemInfo, the immediate-mode drawing calls (which draw
// nothing), and the attributes and enums the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        /// <summary>
        /// Each frame is a fixed 0.02 seconds times timeScale, where the engine reports the
        /// measured frame time.
        /// </summary>
        public static float deltaTime => 0.02f * Engine.timeScale;
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mouse;

        public static bool GetKey(KeyCode key) => Engine.held.Contains((int)key);
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains((int)key);
        public static bool GetKeyUp(KeyCode key) => Engine.up.Contains((int)key);
        /// <summary>
        /// Names are parsed as KeyCode member names, ignoring case, so engine key names such as
        /// "left ctrl" throw here.
        /// </summary>
        public static bool GetKey(string name) => GetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));

        public static bool GetMouseButton(int button) => Engine.held.Contains(-1 - button);
        public static bool GetMouseButtonDown(int button) => Engine.down.Contains(-1 - button);
        public static bool GetMouseButtonUp(int button) => Engine.up.Contains(-1 - button);
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool lockCursor;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : string.Empty;
        public static float GetFloat(string key) => values.TryGetValue(key, out object v) && v is float f ? f : 0f;
        public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static void SetString(string key, string value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath => Engine.DataPath;
        /// <summary>
        /// Both paths are the same folder here, while the engine keeps the persistent path apart
        /// from the data folder.
        /// </summary>
        public static string persistentDataPath => Engine.DataPath;
        public static int loadedLevel => Engine.activeScene;
        public static string loadedLevelName => Engine.SceneName;

        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadLevel(int index) => Engine.RequestScene(index);
        public static void Quit() => Engine.QuitRequested = true;

        /// <summary>
        /// The stack trace handed to handlers is always empty, while the engine supplies one.
        /// </summary>
        internal static void Raise(string message, LogType type) => logMessageReceived?.Invoke(message, string.Empty, type);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string text = Convert.ToString(message, CultureInfo.InvariantCulture) ?? "Null";
            Console.Out.WriteLine(text);
            Application.Raise(text, LogType.Log);
        }

        public static void LogError(object message)
        {
            string text = Convert.ToString(message, CultureInfo.InvariantCulture) ?? "Null";
            Console.Error.WriteLine(text);
            Application.Raise(text, LogType.Error);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
    }

    public static class SystemInfo
    {
        /// <summary>A hash of the machine's name, stable for the machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyle { }

    public static class GUI
    {
        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type requiredComponent;
        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere }
    public enum ForceMode { VelocityChange = 2 }
    /// <summary>
    /// Log is 1 here. The engine's LogType has Log at 3, with Assert and Warning before it, so
    /// numeric casts differ.
    /// </summary>
    public enum LogType { Error, Log }

    public enum KeyCode
    {
        Space = 32,
        I = 105, K = 107, L = 108, M = 109, Q = 113, R = 114, S = 115, T = 116,
        KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        PageUp = 280, PageDown = 281,
        F5 = 286, F6 = 287, F7 = 288, F8 = 289, F12 = 293,
        RightControl = 305, LeftControl = 306,
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName };
    }
}
