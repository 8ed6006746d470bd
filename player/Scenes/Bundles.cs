// The host's remote-asset scenes: the object that downloads the bundles (AssetBundleManager) and the
// Play scene it loads, whose stage table (DataManager) and prefabs (PrefabFromBundle) come from them.
using System.Collections.Generic;
using Player.Host;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The bundles the server stand-in zips from ServerData/bundles/&lt;name&gt;.</summary>
        public static readonly string[] BundleNames = { "text", "prefabs" };

        /// <summary>
        /// The downloader as its scene holds it; no scene of the game loads that scene, so the host
        /// (or a test) makes it. It downloads the bundles, then loads Play.
        /// </summary>
        public static AssetBundleManager BundleLoader()
        {
            AssetBundleManager loader = null;
            Engine.Build(() =>
            {
                loader = new SceneKit().Add<AssetBundleManager>("AssetBundleManager");
                loader.bundleNames = BundleNames;
                loader.bundleDatas = new List<BundleData>();
            });
            return loader;
        }

        private static void BuildPlay()
        {
            SceneKit kit = new SceneKit();
            kit.Add<DataManager>("DataManager");
            PrefabFromBundle prefabs = kit.Add<PrefabFromBundle>("Enemies");
            prefabs.isActiveInAwake = true;
            prefabs.prefabNames = new List<string> { "Zombie" };
            prefabs.prefabs = new List<GameObject>();
            kit.Wire();
        }
    }
}
