// Stand-in for Firebase Remote Config: a small stand-in, not the real thing. A fetch reads a local JSON
// object file (the setting REMOTE_CONFIG_FILE) instead of the server; fetched values win over the
// defaults only once activated. The fetch task may be continued on another thread, so the state is
// guarded by one lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        internal ConfigValue(string text)
        {
            StringValue = text ?? "";
        }

        public string StringValue { get; }

        public long LongValue =>
            long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : 0;
    }

    public static class FirebaseRemoteConfig
    {
        static readonly object gate = new object();
        static Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;
        static Dictionary<string, string> active = new Dictionary<string, string>();

        static FirebaseRemoteConfig()
        {
            Host.Resetting += () =>
            {
                lock (gate)
                {
                    defaults = new Dictionary<string, string>();
                    fetched = null;
                    active = new Dictionary<string, string>();
                }
            };
        }

        /// <summary>The JSON file a fetch reads (setting REMOTE_CONFIG_FILE; none by default).</summary>
        public static string ConfigFile { get; set; } = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");

        public static IEnumerable<string> Keys
        {
            get
            {
                lock (gate)
                {
                    return defaults.Keys.Union(active.Keys).ToList();
                }
            }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (gate)
            {
                defaults = values.ToDictionary(p => p.Key, p => Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (gate)
            {
                if (active.TryGetValue(key, out string text) || defaults.TryGetValue(key, out text))
                {
                    return new ConfigValue(text);
                }
                return new ConfigValue("");
            }
        }

        /// <summary>Reads the file now; the cache expiration is ignored.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            string path = ConfigFile;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.Log("Remote config: nothing fetched");
                return Task.CompletedTask;
            }
            var values = JObject.Parse(File.ReadAllText(path)).Properties().ToDictionary(
                p => p.Name,
                p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
            lock (gate)
            {
                fetched = values;
            }
            return Task.CompletedTask;
        }

        /// <summary>Makes the last fetched values the active ones; false if nothing new was fetched.</summary>
        public static bool ActivateFetched()
        {
            lock (gate)
            {
                if (fetched == null)
                {
                    return false;
                }
                active = fetched;
                fetched = null;
                return true;
            }
        }
    }
}
