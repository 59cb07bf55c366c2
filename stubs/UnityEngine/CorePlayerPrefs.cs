// Stands in for Unity's engine: PlayerPrefs, a typed key store written to a JSON file on Save().
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_path = "PlayerPrefs.json";

        public static int GetInt(string key)
        {
            object v;
            return s_values.TryGetValue(key, out v) && v is int ? (int)v : 0;
        }

        public static float GetFloat(string key)
        {
            object v;
            return s_values.TryGetValue(key, out v) && v is float ? (float)v : 0f;
        }

        public static string GetString(string key)
        {
            object v;
            return s_values.TryGetValue(key, out v) && v is string ? (string)v : "";
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            s_values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            s_values[key] = value ?? "";
        }

        // {"KEY": {"int": 1}, "OTHER": {"string": "x"}, ...}
        public static void Save()
        {
            // Save writes every key, typed as shown above, to the JSON file at s_path (the path
            // last given to Load), where Unity writes to the platform's own preferences store;
            // nothing reaches that file until Save runs.
            using (FileStream stream = File.Create(s_path))
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in s_values)
                {
                    w.WriteStartObject(kv.Key);
                    if (kv.Value is int)
                    {
                        w.WriteNumber("int", (int)kv.Value);
                    }
                    else if (kv.Value is float)
                    {
                        w.WriteNumber("float", (float)kv.Value);
                    }
                    else
                    {
                        w.WriteString("string", (string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }

        internal static void Load(string path)
        {
            s_path = path;
            s_values.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty key in doc.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty typed in key.Value.EnumerateObject())
                    {
                        if (typed.Name == "int")
                        {
                            s_values[key.Name] = typed.Value.GetInt32();
                        }
                        else if (typed.Name == "float")
                        {
                            s_values[key.Name] = typed.Value.GetSingle();
                        }
                        else
                        {
                            s_values[key.Name] = typed.Value.GetString();
                        }
                    }
                }
            }
        }
    }
}
