// Plain stand-in for the Unity engine: time, application and scene loading, input, screen,
// logging, PlayerPrefs (one file on this machine, its path in UNITY_PLAYERPREFS), layers, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        /// <summary>The fixed step inside FixedUpdate, the scaled frame time elsewhere.</summary>
        public static float deltaTime { get { return Host.inFixedUpdate ? fixedDeltaTime : frameDelta; } }

        internal static void Advance(float dt) { frameDelta = dt; time += dt; frameCount++; }

        internal static void ResetClock() { time = 0; frameDelta = 0; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public static class Application
    {
        /// <summary>
        /// This is always true in this stub, whereas Unity reports false for scripts that run in
        /// edit mode in the editor.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get; internal set; } = "";
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Host.RequestLoad(name, op);
            return op;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error here, not to Unity's console and log file.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Input
    {
        /// <summary>The device tilt, set by the host.</summary>
        public static Vector3 acceleration { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public enum KeyCode { None, Space = 32, UpArrow = 273, DownArrow, RightArrow, LeftArrow }

    public struct LayerMask
    {
        /// <summary>
        /// Layers come from this fixed table in the stub, where Unity reads them from the project's
        /// tag and layer settings. A name that is not in it gives -1, as in Unity.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Car", "Region", "Road" };

        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RacingGame", "PlayerPrefs.json")
                    : path;
            }
        }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    string path = FilePath;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        /// <summary>Drops what is held in memory: the next use reads the file again.</summary>
        internal static void Forget() { store = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key);
        }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Data));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}
