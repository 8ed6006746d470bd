// Stand-in for the Unity engine: AssetBundle (a zip of assets named by path), AssetBundleManifest and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// A bundle's bytes are a zip archive whose entries are the assets, named by their path
    /// ("assets/text/stagedata.txt"). A text file loads as a TextAsset, a ".prefab" as a blank
    /// placeholder prefab named after the file, an image as a blank Sprite, and a ".asset" or
    /// "AssetBundleManifest" entry as the AssetBundleManifest. Loading the same asset again gives
    /// the same object, as in Unity.
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly HashSet<string> textExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".json", ".bytes", ".csv", ".tsv", ".xml", ".html", ".htm", ".yaml", ".yml", ".fnt", ".md"
        };

        private static readonly HashSet<string> imageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp"
        };

        /// <summary>Entry paths as stored (original case), in archive order.</summary>
        private readonly List<string> paths = new List<string>();
        private readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private bool unloaded;

        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
            {
                throw new ArgumentNullException(nameof(binary));
            }
            return FromBytes(binary, string.Empty);
        }

        /// <summary>Null (with an error logged) when the bytes are not a bundle.</summary>
        internal static AssetBundle FromBytes(byte[] bytes, string bundleName)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = bundleName ?? string.Empty;
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes ?? new byte[0], false))
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string path = entry.FullName.Replace('\\', '/').TrimStart('/');
                        if (path.Length == 0 || path.EndsWith("/", StringComparison.Ordinal) || bundle.contents.ContainsKey(path))
                        {
                            continue;
                        }
                        using (Stream entryStream = entry.Open())
                        using (MemoryStream copy = new MemoryStream())
                        {
                            entryStream.CopyTo(copy);
                            bundle.contents[path] = copy.ToArray();
                        }
                        bundle.paths.Add(path);
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded: its data is not an asset bundle.");
                return null;
            }
            return bundle;
        }

        /// <summary>Every asset's full path, lower-case, as Unity lists them.</summary>
        public string[] GetAllAssetNames()
        {
            string[] names = new string[paths.Count];
            for (int i = 0; i < paths.Count; i++)
            {
                names[i] = paths[i].ToLowerInvariant();
            }
            return names;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        /// <summary>
        /// The name matches, ignoring case, the asset's full path, its file name, or its file name
        /// without extension. Null when nothing of that type matches.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (unloaded)
            {
                Debug.LogError("This AssetBundle has been unloaded: " + this.name);
                return null;
            }
            foreach (string path in FindPaths(name))
            {
                Object asset = Load(path);
                if (asset == null)
                {
                    continue;
                }
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                {
                    Component component = go.GetComponent(type);
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    DestroyImmediate(asset, true);
                }
            }
            loaded.Clear();
            unloaded = true;
        }

        private List<string> FindPaths(string name)
        {
            string wanted = name.Replace('\\', '/').TrimStart('/');
            List<string> found = new List<string>();
            foreach (string path in paths)
            {
                string file = path.Substring(path.LastIndexOf('/') + 1);
                if (string.Equals(path, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(path);
                }
            }
            return found;
        }

        private Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset) && asset != null)
            {
                return asset;
            }
            string file = path.Substring(path.LastIndexOf('/') + 1);
            string extension = Path.GetExtension(file);
            string assetName = Path.GetFileNameWithoutExtension(file);
            if (string.Equals(extension, ".prefab", StringComparison.OrdinalIgnoreCase))
            {
                asset = Engine.Prefab(assetName, go => { });
            }
            else if (string.Equals(extension, ".asset", StringComparison.OrdinalIgnoreCase)
                     || string.Equals(assetName, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase))
            {
                asset = new AssetBundleManifest();
            }
            else if (textExtensions.Contains(extension))
            {
                asset = new TextAsset(contents[path]);
            }
            else if (imageExtensions.Contains(extension))
            {
                asset = new Sprite();
            }
            else
            {
                return null;
            }
            asset.name = assetName;
            loaded[path] = asset;
            return asset;
        }
    }

    /// <summary>No bundle here depends on another: every dependency list is empty.</summary>
    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName)
        {
            return new string[0];
        }
    }

    /// <summary>Nothing is cached between downloads here, so there is nothing to clear.</summary>
    public static class Caching
    {
        public static bool ClearAllCachedVersions(string assetBundleName)
        {
            return true;
        }
    }
}
