// Stand-in for UnityEngine (Unity 4 API): PlayerPrefs, kept in a JSON file that the player names (--prefs); by default
// a file in the temp folder. Every change is written at once, so saved progress survives a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_path = Path.Combine(Path.GetTempPath(), "unity-player-prefs.json");
        static Dictionary<string, JsonElement> s_values;

        /// <summary>The prefs file (set by the player); setting it reads the file again.</summary>
        public static string FilePath
        {
            get { return s_path; }
            set { s_path = value; s_values = null; }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string text = s_values == null && File.Exists(s_path) ? File.ReadAllText(s_path) : "";
                if (s_values == null)
                    s_values = text.Trim().Length > 0
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text)
                        : new Dictionary<string, JsonElement>();
                return s_values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        static JsonElement Get(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) ? e : default(JsonElement);
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Get(key).ValueKind == JsonValueKind.Number && Get(key).TryGetInt32(out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key).ValueKind == JsonValueKind.String ? Get(key).GetString() : defaultValue;
        }

        public static void Save()
        {
            File.WriteAllText(s_path, JsonSerializer.Serialize(Values));
        }
    }
}
