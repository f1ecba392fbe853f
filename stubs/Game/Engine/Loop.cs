// Stand-in for the engine's frame loop (UnityEngine): time, script messages (Awake, Start, Update, FixedUpdate,
// LateUpdate, OnEnable, OnDisable, OnDestroy) on the live objects of the scene, coroutines, destruction and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public static class Time
    {
        internal static float fixedClock, realClock, frameDelta;
        internal static bool inFixed;
        public static float time => inFixed ? fixedClock : realClock;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float fixedTime => fixedClock;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float unscaledDeltaTime => frameDelta;
        public static float realtimeSinceStartup => realClock;
        internal static int frameCount;
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Engine.output("[Info   :   Unity] " + message);
        public static void LogWarning(object message) => StandIn.Engine.output("[Warning:   Unity] " + message);
        public static void LogError(object message) => StandIn.Engine.output("[Error  :   Unity] " + message);
        public static void LogException(Exception e) => LogError(e);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldedFrame;
        internal bool done;
    }

    public sealed class WaitForFixedUpdate { }
    public sealed class WaitForEndOfFrame { }

    // Runs as a nested routine, waiting a frame at a time until the real time has passed.
    public class WaitForSecondsRealtime : IEnumerator
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public object Current => null;
        public bool MoveNext() => Time.realtimeSinceStartup < until;
        public void Reset() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = StandIn.Engine.sceneName };
    }
}

namespace StandIn
{
    // The engine's side: live objects, the frame step and the scene.
    public static class Engine
    {
        private static readonly HashSet<GameObject> roots = new HashSet<GameObject>();
        private static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly HashSet<Component> started = new HashSet<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int prefabMode;
        private static float fixedDebt;
        internal static string sceneName = "";

        // Runs after each fixed step's FixedUpdate messages.
        public static event Action<float> physicsStep;
        public static Action<string> output = Console.WriteLine;

        // While open, new game objects are prefabs, not live.
        public static IDisposable BuildingPrefabs()
        {
            prefabMode++;
            return new Scope();
        }

        private sealed class Scope : IDisposable
        {
            public void Dispose() => prefabMode--;
        }

        // No message runs on the copy.
        public static GameObject CopyPrefab(GameObject original) => (GameObject)Object.Copy(original, false);

        public static bool IsLive(GameObject go) => go && roots.Contains(go.transform.root.gameObject);

        internal static void AddRoot(GameObject go, bool live)
        {
            if (!live || prefabMode > 0) return;
            roots.Add(go);
            Wake(go);
        }

        internal static void Reparented(GameObject go, bool wasRoot)
        {
            if (go.transform.parent == null)
            {
                if (prefabMode == 0 && !wasRoot) roots.Add(go);
            }
            else roots.Remove(go);
        }

        internal static void Added(Component c)
        {
            if (IsLive(c.gameObject) && c.gameObject.activeInHierarchy) WakeComponent(c);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!IsLive(go) || wasActive == go.activeInHierarchy) return;
            // the objects that turn on or off with go: those woken before get OnEnable or OnDisable again
            foreach (var g in ActiveBelow(go).ToList())
                foreach (var c in g.components.ToList())
                {
                    if (go.activeInHierarchy && !awoken.Contains(c)) WakeComponent(c);
                    else if (awoken.Contains(c) && c is Behaviour b && b.enabled) Send(c, go.activeInHierarchy ? "OnEnable" : "OnDisable");
                }
        }

        private static IEnumerable<GameObject> ActiveBelow(GameObject go) =>
            new[] { go }.Concat(go.transform.children.Where(t => t.gameObject.activeSelf).SelectMany(t => ActiveBelow(t.gameObject)));

        internal static void EnabledChanged(Behaviour b)
        {
            if (!IsLive(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (!awoken.Contains(b)) WakeComponent(b);
            else Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        private static void Wake(GameObject go)
        {
            foreach (var g in go.transform.Walk(false).ToList())
                foreach (var c in g.components.ToList())
                    if (c && !awoken.Contains(c)) WakeComponent(c);
        }

        private static void WakeComponent(Component c)
        {
            awoken.Add(c);
            Send(c, "Awake");
            if (c && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        // Calls a script message by name, logging what it throws.
        public static void Send(Component c, string message)
        {
            var type = c.GetType();
            if (!messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            if (m == null || !c) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public static IEnumerable<Object> LiveObjects()
        {
            foreach (var root in roots.ToList())
                foreach (var g in root.transform.Walk(false))
                {
                    yield return g;
                    foreach (var c in g.components.ToList())
                        if (c) yield return c;
                }
        }

        private static List<Behaviour> Running() => LiveObjects().OfType<Behaviour>().Where(b => b.enabled && awoken.Contains(b)).ToList();

        private static void Broadcast(string message)
        {
            foreach (var b in Running())
                if (b && b.isActiveAndEnabled) Send(b, message);
        }

        private static void RunStarts()
        {
            foreach (var b in Running())
                if (b && b.isActiveAndEnabled && started.Add(b)) Send(b, "Start");
        }

        // One frame: fixed steps, Update, coroutines, LateUpdate, destruction.
        public static void Step(float dt)
        {
            Time.realClock += dt;
            RunStarts();
            fixedDebt += dt;
            while (fixedDebt >= Time.fixedDeltaTime * 0.999f)
            {
                fixedDebt -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Time.fixedClock += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                physicsStep?.Invoke(Time.fixedDeltaTime);
                Resume(co => co.waitingOn is WaitForFixedUpdate);
                Time.inFixed = false;
            }
            Time.frameDelta = dt;
            Time.frameCount++;
            RunStarts();
            Broadcast("Update");
            Resume(co => co.waitingOn == null && Time.frameCount > co.yieldedFrame);
            Broadcast("LateUpdate");
            Resume(co => co.waitingOn is WaitForEndOfFrame);
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
        }

        private static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.isActiveAndEnabled) co.done = true;
                else if (ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                bool more;
                try
                {
                    more = co.stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var y = co.stack.Peek().Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.yieldedFrame = Time.frameCount;
                return;
            }
            co.done = true;
        }

        internal static void DestroyLater(Object o, float delay) => doomed.Add((o, Time.time + delay));

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) Retire(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                roots.Remove(go);
                kept.Remove(go);
                go.destroyed = true;
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                Retire(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        private static void Retire(Component c)
        {
            if (awoken.Remove(c))
            {
                if (c is Behaviour b && b.isActiveAndEnabled) Send(c, "OnDisable");
                Send(c, "OnDestroy");
            }
            started.Remove(c);
            c.destroyed = true;
        }

        internal static void KeepOnLoad(GameObject go)
        {
            if (go) kept.Add(go.transform.root.gameObject);
        }

        // Destroys every live root not kept across loads.
        public static void LoadScene(string name)
        {
            foreach (var root in roots.Where(r => !kept.Contains(r)).ToList()) DestroyNow(root);
            sceneName = name;
        }
    }
}
