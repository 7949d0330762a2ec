// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value settings kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The file is one JSON object: ints as integers, floats as numbers with a point, strings as
    /// strings. It is read at the first use; each key holds one type, and a Get of another type
    /// gives the default.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static readonly object gate = new object();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value = Get(key);
            return value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value = Get(key);
            return value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value = Get(key);
            return value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Values().Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Values().Clear();
                Write();
            }
        }

        internal static void ClearCache()
        {
            lock (gate)
            {
                values = null;
            }
        }

        private static object Get(string key)
        {
            lock (gate)
            {
                object value;
                return Values().TryGetValue(key, out value) ? value : null;
            }
        }

        private static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                Write();
            }
        }

        private static Dictionary<string, object> Values()
        {
            if (values != null)
            {
                return values;
            }
            values = new Dictionary<string, object>();
            string file = FilePath;
            if (!File.Exists(file))
            {
                return values;
            }
            try
            {
                JObject stored = JObject.Parse(File.ReadAllText(file));
                foreach (JProperty property in stored.Properties())
                {
                    switch (property.Value.Type)
                    {
                        case JTokenType.Integer:
                            values[property.Name] = (int)property.Value;
                            break;
                        case JTokenType.Float:
                            values[property.Name] = (float)property.Value;
                            break;
                        case JTokenType.String:
                            values[property.Name] = (string)property.Value;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message);
            }
            return values;
        }

        private static void Write()
        {
            string file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            JObject stored = new JObject();
            foreach (KeyValuePair<string, object> pair in values)
            {
                stored[pair.Key] = JToken.FromObject(pair.Value);
            }
            string temporary = file + ".tmp";
            File.WriteAllText(temporary, stored.ToString(Formatting.Indented));
            File.Move(temporary, file, true);
        }
    }
}
