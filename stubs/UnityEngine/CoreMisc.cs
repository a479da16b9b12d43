// Stand-in for UnityEngine's PlayerPrefs, Application, Debug and SerializeField (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Application
    {
        private static string s_PersistentDataPath;

        // SYDATIA_DATA_PATH if set, else <app folder>/save; Host.Reset(path) points it elsewhere. The folder exists.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath is null)
                {
                    string env = Environment.GetEnvironmentVariable("SYDATIA_DATA_PATH");
                    persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "save") : env;
                }
                return s_PersistentDataPath;
            }
            internal set
            {
                s_PersistentDataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        /// <summary>
        /// Always true here, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    // Values in memory, written to <persistentDataPath>/PlayerPrefs.json on every Set and Save, read on first use.
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        private static Store s_Store;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (s_Store is null)
                {
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return s_Store;
            }
        }

        // Host.Reset: drop the values in memory; the file is read again on next use.
        internal static void Forget()
        {
            s_Store = null;
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// GetInt and GetFloat exist here only in the overloads that take a default value, and
        /// there is no HasKey or public DeleteKey, unlike Unity's PlayerPrefs, which has all of
        /// these.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            DeleteKey(key, false);
            Data.strings[key] = value;
            Save();
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key, false);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key, false);
            Data.floats[key] = value;
            Save();
        }

        private static void DeleteKey(string key, bool save)
        {
            Store d = Data;
            bool removed = d.strings.Remove(key) | d.ints.Remove(key) | d.floats.Remove(key);
            if (removed && save)
            {
                Save();
            }
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    // Writes to standard error.
    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
