// Stand-in for the Unity engine: Resources reads src/Resources (copied beside the build): text files, ScriptableObjects from .json, blank sprites; prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Where the files are: Resources beside the running program unless the host says otherwise.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Host: a prefab or asset built in code, found at a path as if it were in the folder.</summary>
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset))
            {
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                {
                    return go.GetComponent(type);
                }
            }
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            string file = FindFile(path, type);
            Object result = file == null ? Placeholder(path, type) : FromFile(file, type);
            if (result != null)
            {
                result.name = Path.GetFileName(path);
                loaded[key] = result;
            }
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string relative = path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file);
                    if (file.EndsWith(".meta", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    if (Load(relative, typeof(T)) is T t)
                    {
                        list.Add(t);
                    }
                }
            }
            else if (Load(path, typeof(T)) is T single && FindFile(path, typeof(T)) != null)
            {
                list.Add(single);
            }
            return list.ToArray();
        }

        private static string FindFile(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta", StringComparison.Ordinal))
                {
                    return file;
                }
            }
            return null;
        }

        private static Object FromFile(string file, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                return new TextAsset(File.ReadAllBytes(file));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!file.EndsWith(".json", StringComparison.Ordinal))
                {
                    return null;
                }
                string json = File.ReadAllText(file);
                Type concrete = ScriptType(json) ?? type;
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(concrete, true);
                if (!type.IsInstanceOfType(so))
                {
                    return null;
                }
                JsonUtility.FromJsonOverwrite(json, so);
                Engine.SendMessage(so, "Awake");
                Engine.SendMessage(so, "OnEnable");
                return so;
            }
            return Placeholder(file, type);
        }

        /// <summary>The asset's own class, named by an "m_Script" key as a Unity asset names its script.</summary>
        private static Type ScriptType(string json)
        {
            string name = Newtonsoft.Json.Linq.JObject.Parse(json).Value<string>("m_Script");
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        private static Object Placeholder(string path, Type type)
        {
            // A path with no file gives a blank Sprite, AudioClip or Material here, and Load
            // returns it, so asking for a missing one of these never yields null in this stub,
            // unlike Unity, which returns null for any path with no asset.
            if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material))
            {
                return (Object)Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>Forgets what was loaded and registered (a test's fresh start).</summary>
        public static void Clear()
        {
            registered.Clear();
            loaded.Clear();
        }

        /// <summary>
        /// Does nothing and returns void in this stub, unlike Unity, where it frees assets that
        /// nothing references and returns an AsyncOperation to wait on.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}
