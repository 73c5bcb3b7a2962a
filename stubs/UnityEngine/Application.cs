// Stand-ins for UnityEngine.Debug (to standard output), Application (persistent data folder set by the
// host through the UNITY_PERSISTENT_DATA_PATH environment variable or EngineHost), PlayerPrefs (kept in
// a JSON file in that folder), JsonUtility (Unity's rules through Newtonsoft.Json), Resources (objects
// the host registered) and Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            Application.RaiseLog(text, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        /// <summary>
        /// Both draw methods do nothing here, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Listeners get an empty stack trace here, unlike Unity, which passes the call stack for
        /// the message.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        static string _persistentDataPath;
        /// <summary>A real folder: UNITY_PERSISTENT_DATA_PATH, else a folder under the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IslandGame");
                    SetPersistentDataPath(path);
                }
                return _persistentDataPath;
            }
        }
        /// <summary>Stand-in only: the host points the persistent data folder elsewhere (PlayerPrefs follow it).</summary>
        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            _persistentDataPath = path;
            PlayerPrefs.Reload();
        }
        /// <summary>
        /// Always true here, unlike Unity, where it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string identifier { get; set; } = Environment.GetEnvironmentVariable("UNITY_APPLICATION_IDENTIFIER") ?? "com.example.islandgame";
        /// <summary>The stand-in has no browser: the address is printed and kept.</summary>
        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }
        internal static void Reload() => _values = null;
        /// <summary>
        /// Every set or delete writes the whole file at once here, while Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    public static class JsonUtility
    {
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                Object.AllFieldsOf(type).Where(Object.IsSerialized).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityContract() };
        static readonly JsonSerializerSettings Pretty = new JsonSerializerSettings { ContractResolver = new UnityContract(), Formatting = Formatting.Indented };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Pretty : Settings);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, Settings);
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, Settings);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (path == null || !EngineHost.ResourceObjects.TryGetValue(path, out var obj) || !obj) return null;
            if (type.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// The new size shows at once here, while Unity applies a resolution change when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

}
