// Stand-in for UnityEngine's object model: Object, GameObject, components and attributes (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, == is not overloaded, so after Destroy a reference still compares unequal to
    /// null.
    /// </summary>
    public class Object
    {
        private static int nextId;
        internal int id = NewId();
        internal bool destroyed;
        private string objectName;

        internal static int NewId() => ++nextId;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Destruction takes effect at once here, while Unity defers it to the end of the frame;
        /// passing a Transform returns silently where Unity logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyed || obj is Transform)
            {
                return;
            }
            obj.destroyed = true;
            if (obj is Component comp)
            {
                comp.gameObject.components.Remove(comp);
                Messages.Call(comp, "OnDestroy");
            }
            else if (obj is GameObject go)
            {
                var all = go.Hierarchy().ToList();
                var components = all.SelectMany(g => g.components).ToList();
                all.ForEach(g => g.destroyed = true);
                components.ForEach(c => c.destroyed = true);
                // OnDestroy goes to every component, even ones never awoken, whereas Unity sends
                // it only to objects that were once active.
                components.ForEach(c => Messages.Call(c, "OnDestroy"));
                go.transform.SetParentRaw(null);
                all.ForEach(g => EngineLoop.objects.Remove(g));
            }
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                throw new ArgumentException("Only GameObjects and Components can be instantiated here.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, map);
            foreach (var clone in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                RemapFields(clone, map);
            }
            root.transform.SetParentRaw(parent);
            EngineLoop.AwakeTree(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The clone keeps the source name, whereas Unity appends (Clone) to it.
            var go = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var comp in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private and unserialized ones too, while
                // Unity copies only serialized fields.
                var clone = (Component)comp.MemberwiseClone();
                clone.id = NewId();
                clone.destroyed = clone.awoken = clone.started = false;
                clone.go = go;
                (clone as Renderer)?.CopyMaterial();
                go.components.Add(clone);
                map[comp] = clone;
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            return go;
        }

        private static void RemapFields(Component clone, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = clone.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(flags))
                {
                    var value = field.GetValue(clone);
                    var type = value?.GetType();
                    if (value is Array { Rank: 1 } || (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        var copy = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(type, value);
                        for (var i = 0; i < copy.Count; i++)
                        {
                            copy[i] = Remap(copy[i], map);
                        }
                        field.SetValue(clone, copy);
                    }
                    else if (value is Object)
                    {
                        field.SetValue(clone, Remap(value, map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map) => value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value;

        public static T[] FindObjectsOfType<T>() =>
            EngineLoop.objects.Where(go => go.InScene && go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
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

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => !destroyed && generation == EngineLoop.generation && !prefabAsset && (transform.parent == null || transform.parent.gameObject.InScene);

        internal IEnumerable<GameObject> Hierarchy() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            EngineLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), false))
                {
                    if (!components.Any(r.type.IsInstanceOfType))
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

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// A missing receiver is ignored silently, while Unity's default for SendMessage logs an
        /// error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray().Where(c => !c.destroyed))
            {
                Messages.Send(c, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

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
