// Stand-in for UnityEngine.PlayerPrefs: keys kept in PlayerPrefs.json under
// Application.persistentDataPath, written on every change so they survive a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store sStore;
        private static string sLoadedPath;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                string path = FilePath;
                if (sStore == null || sLoadedPath != path)
                {
                    sLoadedPath = path;
                    sStore = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return sStore;
            }
        }

        // Forgets the cached keys so the next read comes from the file.
        internal static void Unload()
        {
            sStore = null;
            sLoadedPath = null;
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        public static bool HasKey(string key)
        {
            Store d = Data;
            return d.Ints.ContainsKey(key) || d.Floats.ContainsKey(key) || d.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Store d = Data;
            d.Ints.Remove(key);
            d.Floats.Remove(key);
            d.Strings.Remove(key);
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Data.Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Data.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKeyQuiet(key);
            Data.Ints[key] = value;
            // The file is written on every set or delete, unlike Unity, which keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static void SetString(string key, string value)
        {
            DeleteKeyQuiet(key);
            Data.Strings[key] = value;
            Save();
        }

        private static void DeleteKeyQuiet(string key)
        {
            Store d = Data;
            d.Ints.Remove(key);
            d.Floats.Remove(key);
            d.Strings.Remove(key);
        }
    }
}
