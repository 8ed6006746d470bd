// Stand-in for the Unity engine: PlayerPrefs, a real key-value store kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values are ints, floats or strings, each key holding one kind. Save writes them all to
    /// playerprefs.json in Application.persistentDataPath; the file is read on the first access
    /// after the start or after ReloadFromDisk. A getter asked for another kind than the key holds
    /// answers its default, as Unity does.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps these values in each platform's own store, such as the registry on Windows
        /// or shared preferences on Android, not in a JSON file under persistentDataPath, so this
        /// file name exists only in this stub.
        /// </summary>
        public const string FileName = "playerprefs.json";

        private class StoredPrefs
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Every call takes this lock, so it works from any thread; Unity's PlayerPrefs throws when
        /// called off the main thread.
        /// </summary>
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;

        public static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        /// <summary>
        /// Drops what is in memory; the next access reads the file again (unsaved changes are lost),
        /// as after a restart of the app.
        /// </summary>
        public static void ReloadFromDisk()
        {
            lock (gate)
            {
                values = null;
            }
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
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return key != null && Store().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (key != null)
                {
                    Store().Remove(key);
                }
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Store().Clear();
            }
        }

        /// <summary>
        /// Writes every value to the file, replacing it whole.
        /// </summary>
        public static void Save()
        {
            // Only an explicit Save writes to disk here; Unity also writes PlayerPrefs when the
            // application quits, which Application.Quit in this stub does not do.
            lock (gate)
            {
                StoredPrefs stored = new StoredPrefs();
                foreach (KeyValuePair<string, object> pair in Store())
                {
                    if (pair.Value is int i)
                    {
                        stored.ints[pair.Key] = i;
                    }
                    else if (pair.Value is float f)
                    {
                        stored.floats[pair.Key] = f;
                    }
                    else
                    {
                        stored.strings[pair.Key] = (string)pair.Value;
                    }
                }
                string path = FilePath;
                string temp = path + ".tmp";
                using (StreamWriter writer = new StreamWriter(temp))
                {
                    Serializer().Serialize(writer, stored);
                }
                File.Move(temp, path, true);
            }
        }

        private static void Set(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (gate)
            {
                Store()[key] = value;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                object value;
                if (key != null && Store().TryGetValue(key, out value) && value is T typed)
                {
                    return typed;
                }
                return defaultValue;
            }
        }

        private static Dictionary<string, object> Store()
        {
            if (values == null)
            {
                values = Load();
            }
            return values;
        }

        /// <summary>
        /// Plain settings, not JsonConvert's process-wide defaults.
        /// </summary>
        private static JsonSerializer Serializer()
        {
            return JsonSerializer.Create(new JsonSerializerSettings { Formatting = Formatting.Indented });
        }

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return loaded;
            }
            StoredPrefs stored;
            try
            {
                using (StreamReader reader = new StreamReader(path))
                using (JsonTextReader json = new JsonTextReader(reader))
                {
                    stored = Serializer().Deserialize<StoredPrefs>(json);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ", starting empty: " + e.Message);
                return loaded;
            }
            if (stored == null)
            {
                return loaded;
            }
            if (stored.ints != null)
            {
                foreach (KeyValuePair<string, int> pair in stored.ints)
                {
                    loaded[pair.Key] = pair.Value;
                }
            }
            if (stored.floats != null)
            {
                foreach (KeyValuePair<string, float> pair in stored.floats)
                {
                    loaded[pair.Key] = pair.Value;
                }
            }
            if (stored.strings != null)
            {
                foreach (KeyValuePair<string, string> pair in stored.strings)
                {
                    loaded[pair.Key] = pair.Value ?? string.Empty;
                }
            }
            return loaded;
        }
    }
}
