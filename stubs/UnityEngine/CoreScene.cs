// Stand-in for the Unity engine: scenes. A load destroys the old scene's roots, then the host builds the new one on sceneLoaded.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal sealed class Data
        {
            public string name;
            public int buildIndex;
        }

        private readonly Data data;

        internal Scene(Data data)
        {
            this.data = data;
        }

        public string name { get { return data == null ? null : data.name; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public bool IsValid() { return data != null; }
    }

    public static class SceneManager
    {
        internal static readonly Scene.Data DontDestroyScene = new Scene.Data { name = "DontDestroyOnLoad", buildIndex = -1 };
        private static Scene.Data active = new Scene.Data { name = string.Empty, buildIndex = -1 };
        private static readonly List<string> buildOrder = new List<string>();
        private static string pendingScene;
        private static readonly List<KeyValuePair<string, AsyncOperation>> pendingAsync = new List<KeyValuePair<string, AsyncOperation>>();

        /// <summary>Raised after a load: the host builds the named scene's objects here.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static Scene.Data ActiveSceneData { get { return active; } }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static void LoadScene(string sceneName)
        {
            pendingScene = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // An index past the known scenes loads a scene named by the number's digits in this
            // stub, unlike Unity, which logs an error and loads nothing for an index not in the
            // build settings.
            LoadScene(sceneBuildIndex < buildOrder.Count ? buildOrder[sceneBuildIndex] : sceneBuildIndex.ToString());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            op.doneCheck = () => false;
            op.progressCheck = () => 0.9f;
            pendingAsync.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        /// <summary>Loads a scene at once (the host's start, or a test's).</summary>
        public static void LoadSceneNow(string sceneName)
        {
            Switch(sceneName);
        }

        internal static void ProcessPending()
        {
            foreach (KeyValuePair<string, AsyncOperation> pair in pendingAsync.ToArray())
            {
                if (pair.Value.allowSceneActivation)
                {
                    pendingAsync.Remove(pair);
                    Switch(pair.Key);
                    pair.Value.doneCheck = null;
                    pair.Value.progressCheck = null;
                    pair.Value.RaiseCompleted();
                    return;
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Switch(name);
            }
        }

        private static void Switch(string sceneName)
        {
            foreach (GameObject root in Engine.Roots())
            {
                if (root.sceneData != DontDestroyScene)
                {
                    Object.DestroyImmediate(root);
                }
            }
            int index = buildOrder.IndexOf(sceneName);
            if (index < 0)
            {
                // A name not seen before is given the next free build index here, so indices
                // follow the order scenes were first loaded; in Unity they come from the build
                // settings.
                buildOrder.Add(sceneName);
                index = buildOrder.Count - 1;
            }
            active = new Scene.Data { name = sceneName, buildIndex = index };
            Debug.Log("Scene loaded: " + sceneName);
            Engine.Build(() => sceneLoaded?.Invoke(new Scene(active), LoadSceneMode.Single));
            foreach (GameObject root in Engine.Roots())
            {
                foreach (Component c in Engine.Hierarchy(root.transform, false))
                {
                    if (c is MonoBehaviour mb)
                    {
                        Engine.SendMessage(mb, "OnLevelWasLoaded", index);
                    }
                }
            }
        }

        internal static void Reset()
        {
            pendingScene = null;
            pendingAsync.Clear();
            active = new Scene.Data { name = string.Empty, buildIndex = -1 };
        }
    }
}
