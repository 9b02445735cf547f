// Stand-in for the Unity engine (UnityEngine): Time, Debug, PlayerPrefs, Screen, Application,
// Input, Physics, LayerMask, Resources and the engine's attributes and enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }

        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; timeScale = 1f; }
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            string line = level + ": " + message;
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context argument is ignored and the line only goes to the console and EngineHost.Log
        /// with a level prefix, while Unity uses the context to link the entry to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
    }

    /// <summary>A key-value store kept in memory for the process, as the device keeps it between runs.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { object v; return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { object v; return s_values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static void DeleteKey(string key) { s_values.Remove(key); }
        public static void DeleteAll() { s_values.Clear(); }
        /// <summary>
        /// Does nothing, since values live only in memory; Unity's Save writes changed preferences
        /// to disk.
        /// </summary>
        public static void Save() { }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    /// <summary>The screen; the host sets its size and orientation.</summary>
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }

        internal static void Reset()
        {
            width = 1280; height = 720; orientation = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = false;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }

        static Screen() { Reset(); }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    /// <summary>The running application; the host sets the platform and whether it is the editor.</summary>
    public static class Application
    {
        public static RuntimePlatform platform { get; set; }
        public static bool isEditor { get; set; }
        public static string identifier { get; set; }
        public static string streamingAssetsPath { get; set; }

        internal static void Reset()
        {
            platform = RuntimePlatform.LinuxPlayer; isEditor = false; identifier = "com.example.game";
            streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        }

        static Application() { Reset(); }
    }

    public static class Input
    {
        /// <summary>Set by the host, as the device's sensors would.</summary>
        public static DeviceOrientation deviceOrientation { get; set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table rather than the project's settings; an unknown
        /// name gives -1 through Array.IndexOf, as Unity's NameToLayer also does.
        /// </summary>
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Enemy" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }
    }

    /// <summary>Physics is not simulated: it keeps the layer collision matrix and gravity.</summary>
    public static class Physics
    {
        static readonly HashSet<int> s_ignored = new HashSet<int>();
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) s_ignored.Add(key); else s_ignored.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignored.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2)); }
        internal static void Reset() { s_ignored.Clear(); gravity = new Vector3(0, -9.81f, 0); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    /// <summary>Assets the host registers, and text data files shipped in the Resources folder.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        internal static void Register(string path, Object asset) { s_assets[path] = asset; }
        internal static void Reset() { s_assets.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            Object o;
            if (s_assets.TryGetValue(path, out o)) return type.IsInstanceOfType(o) ? o : null;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string folder = Path.GetDirectoryName(Path.Combine(dir, path));
            if (!Directory.Exists(folder)) return null;
            foreach (string f in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
            return null;
        }

        /// <summary>
        /// Nothing is unloaded here and the operation is only created, unlike Unity, which frees
        /// assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(1); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order = 0) { } }
    /// <summary>
    /// The type argument is discarded, so this attribute adds nothing, while Unity adds the
    /// required component when the marked one is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
