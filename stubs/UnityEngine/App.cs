// Stand-in for the Unity engine's statics: Time (a simulated clock), Input (set by the host for one frame),
// Application, Screen, SystemInfo, PlayerPrefs (a file in the save folder), Resources, WWW (in-process handlers), Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime; frameCount++;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position; public Vector2 deltaPosition; public TouchPhase phase;
    }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public static class Input
    {
        static readonly List<Touch> current = new List<Touch>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Touch[] touches => current.ToArray();
        public static int touchCount => current.Count;
        public static Touch GetTouch(int i) => current[i];
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k);
        /// <summary>The host's touch for the next frame.</summary>
        public static void SetTouch(Touch t) => current.Add(t);
        public static void SetKeyDown(KeyCode k) => keys.Add(k);
        internal static void Clear() { current.Clear(); keys.Clear(); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35,
        Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 42
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static void LoadLevel(string name) => Engine.LoadLevel(name);
        public static void LoadLevel(int index) => Engine.LoadLevel(Engine.SceneName(index));
        public static int loadedLevel => Engine.Current.index;
        public static string loadedLevelName => Engine.Current.name;
        public static int targetFrameRate = -1;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// Always Android here, whatever machine runs the code; Unity reports the platform that is
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string persistentDataPath => Engine.DataPath;
        public static string version => "1.0";
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        /// <summary>
        /// Only logged; Unity opens the address in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("[OpenURL] " + url);
        /// <summary>
        /// Only sets a flag for the host; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { Engine.Log("[Application] Quit"); Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here; Unity reports the current screen resolution.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    /// <summary>
    /// Fixed at 2048 here; Unity reports the device's memory in megabytes.
    /// </summary>
    public static class SystemInfo { public static int systemMemorySize => 2048; }

    /// <summary>Kept in a JSON file under Application.persistentDataPath, written at the end of each frame that changed it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static bool dirty;
        static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.json");

        internal static void Reload()
        {
            values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
            dirty = false;
        }
        internal static void Flush()
        {
            if (!dirty) return;
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            dirty = false;
        }
        static void Set(string key, object v) { values[key] = JsonSerializer.SerializeToElement(v); dirty = true; }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void Save() { dirty = true; Flush(); }
        public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : def;
        public static void SetInt(string key, int value) => Set(key, value);
        public static float GetFloat(string key, float def = 0) => values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : def;
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key, string def = "") => values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : def;
        public static void SetString(string key, string value) => Set(key, value);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes { get; }
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Prefabs the host registers by name, and files under the resource folder; a texture nobody provides is a blank placeholder.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (Engine.resources.TryGetValue(path, out var o))
            {
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
                return null;
            }
            if (Directory.Exists(Engine.ResourceFolder))
            {
                var file = Directory.GetFiles(Engine.ResourceFolder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path);
                if (file != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllText(file)) { name = path };
            }
            // Unity returns null for a missing texture; this stub hands back a blank 2×2 texture
            // named after the path.
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = path };
            return null;
        }
        /// <summary>
        /// Loads at once; Unity's LoadAsync loads in the background and sets asset only when the
        /// request is done.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };
    }

    /// <summary>A web request answered by in-process handlers registered by host name; any other host answers with an error.</summary>
    public class WWW : YieldInstruction
    {
        public delegate (byte[] body, string error) Handler(Uri url);
        public static readonly Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>();

        public string url { get; }
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        /// <summary>
        /// Always done: the constructor answers the request in-process, while Unity's WWW fetches
        /// over the network and isDone stays false until the download finishes.
        /// </summary>
        public bool isDone => true;
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

        public WWW(string url)
        {
            this.url = url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || !Handlers.TryGetValue(u.Host, out var h)) { error = "Could not resolve host"; return; }
            var (body, err) = h(u);
            bytes = body ?? new byte[0];
            error = err;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
        public static void LogError(object message) => Engine.Log("Error: " + message);
        public static void LogException(Exception e) { Engine.Errors.Add(e); Engine.Log("Exception: " + e); }
    }
}
