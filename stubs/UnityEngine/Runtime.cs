// Stand-in for the Unity engine: Time, Input, Debug, Application, Resources, Screen and the settings holders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>frameCount goes on counting, as it never goes back in a run (scripts keep it in static fields).</summary>
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }

    /// <summary>Input as the host sets it: axes, buttons, keys, mouse buttons and position.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> buttons = new HashSet<string>(), keys = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        public static Vector3 mousePosition { get; internal set; }

        internal static void Set(HashSet<string> set, string name, bool pressed)
        {
            string id = (set == keys ? "key:" : "") + name;
            if (pressed && set.Add(name)) down.Add(id);
            if (!pressed && set.Remove(name)) up.Add(id);
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { axes.Clear(); buttons.Clear(); keys.Clear(); EndFrame(); mousePosition = Vector3.zero; }

        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetButtonUp(string name) { return up.Contains(name); }
        public static bool GetKey(KeyCode key) { return keys.Contains(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key); }
        public static bool GetKey(string key) { return GetKey(KeyName(key)); }
        public static bool GetKeyDown(string key) { return GetKeyDown(KeyName(key)); }
        /// <summary>
        /// This stub parses the string as a KeyCode name, ignoring case and removing spaces, so
        /// "left shift" gives LeftShift. Unity key names such as "up", which match no member here,
        /// make Enum.Parse throw instead of mapping to a key as they do in Unity.
        /// </summary>
        static KeyCode KeyName(string key) { return (KeyCode)Enum.Parse(typeof(KeyCode), key.Replace(" ", ""), true); }
        public static bool GetMouseButtonDown(int b) { return down.Contains("mouse" + b); }
        public static bool GetMouseButtonUp(int b) { return up.Contains("mouse" + b); }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0, Mouse1, Mouse2
    }

    /// <summary>Prints one line to standard output per call.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        /// <summary>
        /// Beyond printing the message as Unity does, this stub also adds its text to Host.Errors.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine("Error: " + message); Host.Errors.Add(message + ""); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c, float duration) { }
        public static void Break() { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    /// <summary>Levels are the scenes that the host registered, by name or by index.</summary>
    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        /// <summary>
        /// Always true in this stub.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static void Quit() { Host.QuitRequested = true; }
        public static void LoadLevel(string name) { Host.RequestLoad(name, false); }
        public static void LoadLevel(int index) { LoadLevel(Host.SceneName(index)); }
        public static AsyncOperation LoadLevelAsync(string name) { return Host.RequestLoad(name, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(Host.SceneName(index)); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.RequestLoad(name, true); }
        public static bool CanStreamedLevelBeLoaded(string name) { return Host.SceneIndex(name) >= 0; }
        public static bool CanStreamedLevelBeLoaded(int index) { return Host.SceneName(index) != null; }
        public static float GetStreamProgressForLevel(string name) { return CanStreamedLevelBeLoaded(name) ? 1f : 0f; }
        public static float GetStreamProgressForLevel(int index) { return CanStreamedLevelBeLoaded(index) ? 1f : 0f; }
    }

    /// <summary>What the host registered under a path, else null.</summary>
    public static class Resources
    {
        public static Object Load(string path) { Object o; return Host.resources.TryGetValue(path, out o) ? o : null; }
        public static Object Load(string path, Type type) { Object o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
    }


    /// <summary>A holder of values: nothing is shown.</summary>
    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, which reports the real display, this stub uses fixed values that only
        /// change when code assigns them.
        /// </summary>
        public static int width = 1280, height = 720;
        public static bool lockCursor, showCursor = true, fullScreen;
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    /// <summary>A holder of values.</summary>
    public static class QualitySettings
    {
        public static QualityLevel currentLevel;
        public static string[] names { get { return Enum.GetNames(typeof(QualityLevel)); } }
    }


    /// <summary>A holder of values.</summary>
    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor, ambientLight;
        public static float fogDensity, fogStartDistance, fogEndDistance;
        internal static void Reset()
        {
            fog = false; fogColor = Color.gray; ambientLight = Color.gray; fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f;
        }
    }
}
