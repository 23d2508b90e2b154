// Stand-in for the Unity engine's platform services (not the real engine): Debug logs to standard error,
// Application.OpenURL and Handheld.Vibrate print one line each (the phone's browser and motor), Screen is
// 1080x1920 unless set, PlayerPrefs are kept in a JSON file so a save outlives the program,
// Resources.Load reads Assets/Resources/<name>.* beside the program, JsonUtility hands on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            // A fetch's continuation may log from another thread.
            lock (typeof(Debug))
            {
                Console.Error.WriteLine(type == LogType.Log ? $"{message}" : $"{type}: {message}");
                Application.Raise($"{message}", type);
            }
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        public static int targetFrameRate = -1;
        public static string productName = "Game";
        public static void OpenURL(string url) => Host.Output.WriteLine($"[browser] opens {url}");
    }

    public static class Handheld
    {
        public static void Vibrate() => Host.Output.WriteLine("[vibration] bzz");
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public static class PlayerPrefs
    {
        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
        static Dictionary<string, object> values;

        /// <summary>The file the values are kept in (a setting of the stand-in, not of the engine).</summary>
        public static string FilePath
        {
            get => path;
            set { path = value; values = null; }
        }

        static Dictionary<string, object> Values => values ?? (values = File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
            : new Dictionary<string, object>());

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until Save or quit.
            Save();
        }

        public static void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue;
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only TextAsset loads in this stub; Unity also loads other asset types.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset { name = path, bytes = File.ReadAllBytes(file) };
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties, unlike Unity's JsonUtility, which keeps to
        /// public fields and fields marked SerializeField.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is ignored, so unlike Unity a value saved under that name does not carry
        /// over to the field.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
