// The host's scene kit: builds a scene's objects in code, the way a scene file holds them. What a
// builder does not set by hand is filled as the inspector would have it: a reference to the scene's
// shared object of that type, else a blank placeholder child of an engine kind (a text, an image,
// an object), or a prefab for fields named *prefab*. Fields of the game's own kinds that are not
// shared stay empty unless the builder sets them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player.Host
{
    public sealed class SceneKit
    {
        private readonly Dictionary<Type, Object> shared = new Dictionary<Type, Object>();
        private readonly List<Component> built = new List<Component>();
        private readonly HashSet<Component> wired = new HashSet<Component>();

        /// <summary>Makes the object the one every unset field of its type points at.</summary>
        public T Share<T>(T obj) where T : Object
        {
            for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (!shared.ContainsKey(t) || t == obj.GetType())
                {
                    shared[t] = obj;
                }
            }
            return obj;
        }

        public T Shared<T>() where T : Object
        {
            return shared.TryGetValue(typeof(T), out Object o) ? (T)o : null;
        }

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (!active)
            {
                go.SetActive(false);
            }
            return go;
        }

        /// <summary>The object's animator, playing the clips of the controller as the scene's animator controller would.</summary>
        public static Animator Animate(GameObject go, RuntimeAnimatorController controller, AnimatorUpdateMode mode = AnimatorUpdateMode.Normal)
        {
            Animator anim = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            anim.runtimeAnimatorController = controller;
            anim.updateMode = mode;
            return anim;
        }

        /// <summary>A new object with the component; its unset fields are filled by Wire.</summary>
        public T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Track(Obj(name, parent, active).AddComponent<T>());
        }

        /// <summary>Adds the component to an existing object; its unset fields are filled by Wire.</summary>
        public T Add<T>(GameObject go) where T : Component
        {
            return Track(go.GetComponent<T>() ?? go.AddComponent<T>());
        }

        public T Track<T>(T component) where T : Component
        {
            built.Add(component);
            return component;
        }

        /// <summary>Fills every unset reference of what was built, as the inspector would.</summary>
        public void Wire()
        {
            for (int i = 0; i < built.Count; i++)
            {
                Fill(built[i], 0);
            }
        }

        private void Fill(Component c, int depth)
        {
            if (c == null || !wired.Add(c))
            {
                return;
            }
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || (f.GetValue(c) as Object) != null)
                    {
                        continue;
                    }
                    Object value = f.Name == "transform" && f.FieldType == typeof(Transform) ? c.transform : Placeholder(f.FieldType, f.Name, c, depth);
                    if (value != null)
                    {
                        f.SetValue(c, value);
                    }
                }
            }
        }

        private Object Placeholder(Type type, string name, Component owner, int depth)
        {
            if (shared.TryGetValue(type, out Object s))
            {
                return s;
            }
            if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material))
            {
                Object asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            bool isGameObject = type == typeof(GameObject);
            bool isPrefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (!isGameObject && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || depth > 2))
            {
                return null;
            }
            if (type.Assembly != typeof(Object).Assembly && !isPrefab)
            {
                // A field of one of the game's own kinds is either set by the builder or filled
                // at run time (an equipped item, a target): it is left empty.
                return null;
            }
            GameObject go;
            if (isPrefab)
            {
                go = Engine.Prefab(name, g => { });
            }
            else
            {
                go = Obj(name, owner.transform);
            }
            if (isGameObject)
            {
                return go;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            Component made = go.AddComponent(type);
            Fill(made, depth + 1);
            return made;
        }
    }
}
