// Stand-in for Unity's PlayerPrefs: a key store kept as JSON in PlayerPrefs.json under
// Application.persistentDataPath, read on first use and written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    /// <summary>
    /// Keeps every value as an invariant-culture string and writes the whole file on each Set or
    /// Delete, where Unity writes only on Save or quit. So GetInt can parse a number stored with
    /// SetString, which Unity, keeping types apart, would not.
    /// </summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Store {
            get {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return store;
            }
        }

        // Drops the in-memory copy; the next use reads the file again.
        internal static void Forget() { store = null; }

        public static bool HasKey(string key) { return Store.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0) {
            return Store.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0) {
            return Store.TryGetValue(key, out string s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "") {
            return Store.TryGetValue(key, out string s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void DeleteKey(string key) { Store.Remove(key); Save(); }
        public static void DeleteAll() { Store.Clear(); Save(); }

        public static void Save() {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
        }

        static void Set(string key, string value) { Store[key] = value; Save(); }
    }
}
