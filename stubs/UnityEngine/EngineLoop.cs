// Stand-in for UnityEngine's player loop: Time, the frame loop, coroutines and yield instructions (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Yielding this resumes the coroutine on the next step, just as null does, whereas Unity
    /// resumes it at the end of the same frame.
    /// </summary>
    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal long resumeStep;
        internal double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public static class EngineLoop
    {
        private const double Epsilon = 1e-5;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static List<(Collider a, Collider b)> contacts = new List<(Collider a, Collider b)>();
        internal static int generation;
        private static long step;
        private static double elapsed;

        public static void Run(float seconds, float deltaTime)
        {
            if (deltaTime <= 0f)
            {
                throw new ArgumentOutOfRangeException(nameof(deltaTime));
            }
            var end = elapsed + seconds - Epsilon;
            while (elapsed < end)
            {
                Step(deltaTime);
            }
        }

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            contacts.Clear();
            Resources.Clear();
            generation++;
            step = 0;
            elapsed = 0.0;
            Time.time = Time.deltaTime = 0f;
        }

        public static void Step(float deltaTime)
        {
            step++;
            elapsed += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)elapsed;
            var behaviours = objects.Where(go => go.InScene).SelectMany(go => go.components).OfType<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started && Live(b)))
            {
                b.started = true;
                Messages.Call(b, "Start");
            }
            TriggerPass();
            // Only Start and Update are sent each step; unlike Unity, no FixedUpdate or LateUpdate
            // is ever called.
            foreach (var b in behaviours.Where(b => b.started && Live(b)))
            {
                Messages.Call(b, "Update");
            }
            foreach (var c in coroutines.ToArray().Where(c => !c.done))
            {
                if (!Live(c.owner))
                {
                    c.done = true;
                }
                else if (step >= c.resumeStep && elapsed >= c.resumeAt - Epsilon)
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static bool Live(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.InScene && b.gameObject.activeInHierarchy;

        private static bool Live(Collider c) => !c.destroyed && c.enabled && c.gameObject.InScene && c.gameObject.activeInHierarchy;

        internal static List<BoxCollider> LiveBoxes() => objects.SelectMany(go => go.components).OfType<BoxCollider>().Where(Live).ToList();

        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.resumeStep = step + 1;
            // Only WaitForSeconds delays the resume; yielding a Coroutine resumes on the next step
            // here, whereas Unity waits for that coroutine to finish.
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? elapsed + wait.seconds : 0.0;
        }

        internal static void Awaken(Component c)
        {
            if (!c.awoken && !c.destroyed)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.InScene && go.activeInHierarchy)
            {
                go.components.ToList().ForEach(Awaken);
                go.transform.children.ToList().ForEach(child => AwakeTree(child.gameObject));
            }
        }

        /// <summary>
        /// Unity needs a Rigidbody on one side of a trigger pair and also sends OnTriggerStay; here
        /// any two box colliders with a trigger fire only Enter and Exit, with no Rigidbody
        /// required.
        /// </summary>
        private static void TriggerPass()
        {
            var boxes = LiveBoxes();
            var now = new List<(Collider a, Collider b)>();
            for (var i = 0; i < boxes.Count; i++)
            {
                for (var j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps(b))
                    {
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }
            var previous = contacts;
            contacts = now;
            foreach (var pair in now.Except(previous))
            {
                SendPair(pair, "OnTriggerEnter");
            }
            foreach (var pair in previous.Except(now).Where(p => Live(p.a) && Live(p.b)))
            {
                SendPair(pair, "OnTriggerExit");
            }
        }

        private static void SendPair((Collider a, Collider b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                foreach (var c in self.gameObject.components.OfType<Behaviour>().Where(c => !c.destroyed).ToList())
                {
                    Messages.Send(c, message, other);
                }
            }
        }
    }

    internal static class Messages
    {
        private sealed class NullArgument
        {
        }

        private static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static object Call(object target, string name)
        {
            return Find(target.GetType(), name, null)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void Send(object target, string name, object value)
        {
            Find(target.GetType(), name, value?.GetType() ?? typeof(NullArgument))?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
        }

        private static MethodInfo Find(Type type, string name, Type argument)
        {
            var key = (type, name, argument);
            if (!cache.TryGetValue(key, out var found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && Accepts(m.GetParameters(), argument));
                }
                cache[key] = found;
            }
            return found;
        }

        private static bool Accepts(ParameterInfo[] parameters, Type argument)
        {
            if (argument == null || parameters.Length != 1)
            {
                return argument == null && parameters.Length == 0;
            }
            var p = parameters[0].ParameterType;
            return argument == typeof(NullArgument) ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsAssignableFrom(argument);
        }
    }
}
