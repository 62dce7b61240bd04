// Stand-in for UnityEngine's object model: Object, GameObject, components and attributes (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        private string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject?.name : objectName; }
            set
            {
                if (this is Component c)
                {
                    if (c.gameObject != null)
                    {
                        c.gameObject.name = value;
                    }
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyed || obj is Transform)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                }
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        Messages.Call(c, "OnDestroy");
                    }
                }
                go.transform.SetParentRaw(null);
                all.ForEach(g => EngineLoop.objects.Remove(g));
            }
            else if (obj is Component comp)
            {
                comp.destroyed = true;
                comp.gameObject?.components.Remove(comp);
                Messages.Call(comp, "OnDestroy");
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, into);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                throw new ArgumentException("Only GameObjects and Components can be instantiated here.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clones = new List<Component>();
            var root = CloneTree(source, map, clones);
            foreach (var clone in clones)
            {
                RemapFields(clone, map);
            }
            root.transform.SetParentRaw(parent);
            EngineLoop.AwakeTree(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> clones)
        {
            var go = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var comp in source.components)
            {
                if (comp is Transform)
                {
                    continue;
                }
                var clone = (Component)comp.MemberwiseClone();
                clone.id = ++nextId;
                clone.destroyed = false;
                clone.awoken = false;
                clone.started = false;
                clone.go = go;
                (clone as Renderer)?.CopyMaterial();
                go.components.Add(clone);
                clones.Add(clone);
                map[comp] = clone;
            }
            var src = source.transform;
            foreach (var child in src.children)
            {
                CloneTree(child.gameObject, map, clones).transform.SetParentRaw(go.transform);
            }
            go.transform.localPosition = src.localPosition;
            go.transform.localRotation = src.localRotation;
            go.transform.localScale = src.localScale;
            return go;
        }

        private static void RemapFields(Component clone, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = clone.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(flags))
                {
                    var value = field.GetValue(clone);
                    if (value == null)
                    {
                        continue;
                    }
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                    {
                        field.SetValue(clone, mapped);
                    }
                    else if (value is Array array && array.Rank == 1)
                    {
                        var copy = (Array)array.Clone();
                        for (var i = 0; i < copy.Length; i++)
                        {
                            copy.SetValue(Remap(copy.GetValue(i), map), i);
                        }
                        field.SetValue(clone, copy);
                    }
                    else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in (IList)value)
                        {
                            copy.Add(Remap(item, map));
                        }
                        field.SetValue(clone, copy);
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value;
        }

        public static T[] FindObjectsOfType<T>()
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.objects)
            {
                if (go.InScene && go.activeInHierarchy)
                {
                    foreach (var c in go.components)
                    {
                        if (c is T t)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly int generation = EngineLoop.generation;
        internal bool prefabAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InScene
        {
            get
            {
                if (destroyed || generation != EngineLoop.generation)
                {
                    return false;
                }
                for (var t = transform; t != null; t = t.parent)
                {
                    if (t.gameObject.prefabAsset)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            EngineLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), false))
                {
                    if (!components.Exists(c => r.type.IsInstanceOfType(c)))
                    {
                        AddComponent(r.type);
                    }
                }
            }
            var comp = (Component)Activator.CreateInstance(type);
            comp.go = this;
            components.Add(comp);
            if (InScene && activeInHierarchy)
            {
                EngineLoop.Awaken(comp);
            }
            return comp;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> into)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var c in components)
            {
                if (c is T t)
                {
                    into.Add(t);
                }
            }
            foreach (var child in transform.children)
            {
                child.gameObject.CollectInChildren(into);
            }
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
            {
                if (!c.destroyed)
                {
                    Messages.Send(c, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject => go;

        public Transform transform => go?.transform;

        public T GetComponent<T>() => go.GetComponent<T>();

        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || destroyed || !go.InScene || !go.activeInHierarchy)
            {
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(c);
            EngineLoop.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if (c != null && c.owner == this)
            {
                c.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineLoop.coroutines.ForEach(c => c.done |= c.owner == this);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
