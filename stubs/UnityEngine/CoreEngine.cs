// Stand-in for the Unity engine: the object registry, messages, activation, destroy and the frame loop the host drives.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host (player/ or a test) calls: run frames, build scenes and prefabs, pause, reset.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<GameObject> pendingWake = new List<GameObject>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static int buildDepth;
        private static int assetDepth;
        private static float fixedAccumulator;

        /// <summary>Raised at the start of every frame, before Start and Update (the host's input goes here).</summary>
        public static event Action FrameStarting;

        internal static bool IsBuilding { get { return buildDepth > 0; } }
        internal static bool IsBuildingAsset { get { return assetDepth > 0; } }

        /// <summary>
        /// Runs build with Awake and OnEnable held back, as a loading scene's objects get their
        /// references before any of them wakes; they all wake when it returns.
        /// </summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
            {
                // The built objects wake in scene order: root by root, each depth first.
                HashSet<GameObject> roots = new HashSet<GameObject>();
                foreach (GameObject go in pendingWake)
                {
                    roots.Add(go.transform.root.gameObject);
                }
                pendingWake.Clear();
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (roots.Contains(go) && go.activeInHierarchy)
                    {
                        Activate(go);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a prefab: an object in no scene that never wakes or updates, only copied by Instantiate.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            assetDepth++;
            buildDepth++;
            try
            {
                GameObject go = new GameObject(name);
                build(go);
                return go;
            }
            finally
            {
                assetDepth--;
                buildDepth--;
            }
        }

        /// <summary>Destroys every object and clears the loop's state; the next scene starts from nothing.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null && !go.IsAsset)
                {
                    DestroyNow(go);
                }
            }
            pendingDestroy.Clear();
            pendingStart.Clear();
            pendingWake.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            fixedAccumulator = 0f;
            Physics2D.Reset();
            SceneManager.Reset();
            Input.Reset();
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void RunFrame(float seconds)
        {
            Time.BeginFrame(seconds);
            FrameStarting?.Invoke();
            RunPendingStarts();

            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (fixedAccumulator >= Time.fixedDeltaTime && steps < 16)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step();
                Time.inFixedStep = false;
            }
            if (steps == 16)
            {
                fixedAccumulator = 0f;
            }

            Physics2D.MouseEvents();
            Broadcast("Update");
            Coroutines.Step();
            Invokes.Step();
            Animator.StepAll();
            Broadcast("LateUpdate");
            ProcessDestroys();
            Input.EndFrame();
            SceneManager.ProcessPending();
        }

        /// <summary>Runs frames until the given seconds have passed (each frame 1/60 s by default).</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (float t = 0f; t < seconds; t += frame)
            {
                RunFrame(frame);
            }
        }

        /// <summary>Runs frames until the condition holds; false when maxSeconds pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float frame = 1f / 60f)
        {
            for (float t = 0f; t < maxSeconds; t += frame)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame(frame);
            }
            return condition();
        }

        /// <summary>The host pauses or resumes the application: OnApplicationPause goes to every live behaviour.</summary>
        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.isDestroyed && mb.gameObject.activeInHierarchy)
                {
                    SendMessage(mb, "OnApplicationPause", pause);
                }
            }
        }

        /// <summary>Calls a method by name on every live behaviour of the object, as an animation event would.</summary>
        public static void AnimationEvent(GameObject go, string method, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.isDestroyed)
                {
                    // A method whose one parameter is a float gets the event's float, which these clips leave at 0, as Unity does.
                    bool takesFloat = args.Length == 0 && FindMethod(mb.GetType(), method, 0) == null
                        && FindMethod(mb.GetType(), method, 1)?.GetParameters()[0].ParameterType == typeof(float);
                    SendMessage(mb, method, takesFloat ? new object[] { 0f } : args);
                }
            }
        }

        /// <summary>Scene objects only: a prefab is in no scene and is neither found nor updated.</summary>
        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
            foreach (Component c in go.components)
            {
                Track(c);
            }
        }

        internal static void UnregisterGameObject(GameObject go)
        {
            gameObjects.Remove(go);
            foreach (Component c in go.components)
            {
                Untrack(c);
            }
        }

        private static void Track(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
            else if (c is Collider2D col)
            {
                Physics2D.colliders.Add(col);
            }
            else if (c is Camera cam)
            {
                Camera.all.Add(cam);
            }
            else if (c is Animator animator)
            {
                Animator.all.Add(animator);
            }
        }

        private static void Untrack(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                pendingStart.Remove(mb);
            }
            else if (c is Collider2D col)
            {
                Physics2D.colliders.Remove(col);
            }
            else if (c is Camera cam)
            {
                Camera.all.Remove(cam);
            }
            else if (c is Animator animator)
            {
                Animator.all.Remove(animator);
            }
        }

        internal static int RootIndex(GameObject go)
        {
            int index = 0;
            foreach (GameObject g in gameObjects)
            {
                if (g == go)
                {
                    return index;
                }
                if (g.transform.parent == null && g.sceneData == go.sceneData)
                {
                    index++;
                }
            }
            return index;
        }

        internal static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed && go.transform.parent == null && !go.IsAsset)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        /// <summary>Components of the hierarchy in depth-first order; inactive objects only when asked.</summary>
        internal static IEnumerable<Component> Hierarchy(Transform top, bool includeInactive)
        {
            if (!includeInactive && !top.gameObject.ActiveIgnoringAsset)
            {
                yield break;
            }
            foreach (Component c in top.gameObject.components.ToArray())
            {
                if (!c.isDestroyed)
                {
                    yield return c;
                }
            }
            foreach (Transform child in top.children.ToArray())
            {
                foreach (Component c in Hierarchy(child, includeInactive))
                {
                    yield return c;
                }
            }
        }

        private static IEnumerable<GameObject> ActiveObjects(GameObject top, bool evenIfTopInactive = false)
        {
            if (top.isDestroyed || (!top.activeSelf && !evenIfTopInactive))
            {
                yield break;
            }
            yield return top;
            foreach (Transform child in top.transform.children.ToArray())
            {
                foreach (GameObject go in ActiveObjects(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.IsAsset)
            {
                return;
            }
            Track(c);
            if (IsBuilding)
            {
                pendingWake.Add(c.gameObject);
            }
            else if (c is Behaviour b && c.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        private static void Wake(Behaviour b)
        {
            if (b.isDestroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.enableSent && !b.isDestroyed && b.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                SendMessage(b, "OnEnable");
                if (b is MonoBehaviour mb && !mb.started && !pendingStart.Contains(mb))
                {
                    pendingStart.Add(mb);
                }
            }
        }

        internal static void Activate(GameObject top)
        {
            if (IsBuilding)
            {
                pendingWake.Add(top);
                return;
            }
            foreach (GameObject go in ActiveObjects(top))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b)
                    {
                        Wake(b);
                    }
                }
            }
        }

        internal static void Deactivate(GameObject top)
        {
            foreach (GameObject go in ActiveObjects(top, true))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.enableSent)
                    {
                        b.enableSent = false;
                        SendMessage(b, "OnDisable");
                    }
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled)
            {
                if (!IsBuilding && b.awoken)
                {
                    Wake(b);
                }
            }
            else if (b.enableSent)
            {
                b.enableSent = false;
                SendMessage(b, "OnDisable");
            }
        }

        private static void RunPendingStarts()
        {
            if (pendingStart.Count == 0)
            {
                return;
            }
            MonoBehaviour[] list = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.started || mb.isDestroyed)
                {
                    continue;
                }
                if (!mb.isActiveAndEnabled)
                {
                    continue;
                }
                mb.started = true;
                object result = SendMessage(mb, "Start");
                if (result is System.Collections.IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    SendMessage(mb, message);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroys()
        {
            if (pendingDestroy.Count == 0)
            {
                return;
            }
            List<KeyValuePair<Object, float>> due = pendingDestroy.FindAll(p => p.Value <= Time.time);
            pendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
            {
                if (!p.Key.isDestroyed)
                {
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform t)
            {
                // Given a Transform, this destroys its whole GameObject. Unity instead refuses to
                // destroy a Transform component and logs an error.
                DestroyGameObject(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject?.components.Remove(c);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            go.isDestroyed = true;
            gameObjects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            if (c is Behaviour b)
            {
                if (b.enableSent)
                {
                    b.enableSent = false;
                    SendMessage(b, "OnDisable");
                }
                if (b.awoken)
                {
                    SendMessage(b, "OnDestroy");
                }
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            Untrack(c);
            Physics2D.Forget(c);
            c.isDestroyed = true;
        }

        /// <summary>Finds a message method by name as Unity does: any access, the most derived class first.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == argCount)
                    {
                        found = mi;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Sends a message if the object has it; an exception is logged, as Unity does, and the loop goes on.</summary>
        internal static object SendMessage(Object target, string name, params object[] args)
        {
            MethodInfo mi = FindMethod(target.GetType(), name, args.Length);
            if (mi == null)
            {
                return null;
            }
            try
            {
                return mi.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object CallMethod(MonoBehaviour target, string name)
        {
            MethodInfo mi = FindMethod(target.GetType(), name, 0);
            if (mi == null)
            {
                Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which does not exist.");
                return null;
            }
            return SendMessage(target, name);
        }
    }
}
