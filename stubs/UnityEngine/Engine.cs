// Stand-in for the engine's player loop: time, the frame order (FixedUpdate/physics, input, Update, coroutines,
// LateUpdate, end of frame, deferred destroys), messages found by name, and the console log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<ValueTuple<Type, string, int>, MethodInfo> methodCache = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = ValueTuple.Create(type, name, argc);
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
                if (ms.Length == 0) continue;
                m = ms.FirstOrDefault(x => x.GetParameters().Length == argc) ?? (argc == 1 ? ms.FirstOrDefault(x => x.GetParameters().Length == 0) : null);
                if (m == null) break;
            }
            return methodCache[key] = m;
        }

        /// <summary>Calls the named message on the target if it declares one; a thrown exception is logged.</summary>
        internal static bool SendMessageTo(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? new object[0] : args);
                var mb = target as MonoBehaviour;
                if (r is IEnumerator && mb != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        /// <summary>The live components of type T on active objects (behaviours only while enabled), in creation order.</summary>
        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (!c.destroyed && c is T && (b == null || b.enabled) && go.activeInHierarchy) yield return (T)c;
                }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in Live<MonoBehaviour>())
                {
                    if (mb.started || !mb.awoken) continue;
                    mb.started = true; any = true;
                    SendMessageTo(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in Live<MonoBehaviour>())
                if (mb.started && mb.isActiveAndEnabled) SendMessageTo(mb, message);
        }

        internal static void ScheduleDestroy(Object obj, float due) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, due)); }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.due > Time.time) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
                if (!SendMessageTo(inv.owner, inv.method)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        static void RunDestroys()
        {
            var due = destroyQueue.Where(kv => kv.Value < 0 || kv.Value <= Time.time).ToList();
            foreach (var kv in due) { destroyQueue.Remove(kv); kv.Key.DestroyNow(); }
        }

        internal static void Step()
        {
            Time.frameCount++;
            Time.unscaledTime += Time.captureDeltaTime;
            Time.time += Time.deltaTime;
            SceneManagement.SceneManager.Tick();
            RunStarts();
            Time.fixedAccumulator += Time.deltaTime;
            while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Scheduler.Run(Phase.Fixed);
                Time.inFixedStep = false;
                RunStarts();
            }
            Input.BeginFrame();
            EventSystems.EventSystem.ProcessFrame();
            RunStarts();
            Broadcast("Update");
            Scheduler.Run(Phase.Update);
            RunInvokes();
            Broadcast("LateUpdate");
            Renderer.UpdateVisibility();
            Scheduler.Run(Phase.EndOfFrame);
            RunDestroys();
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToArray()) { foreach (var c in go.components) c.destroyed = true; go.destroyed = true; }
            objects.Clear();
            foreach (var a in assets) a.destroyed = true;
            assets.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Scheduler.Clear();
            Time.ResetState();
            EngineHost.log.Clear();
        }
    }

    public static class Time
    {
        internal static float fixedAccumulator;
        internal static bool inFixedStep;
        static float m_Time, m_FixedTime;
        /// <summary>The length of one frame before timeScale; fixed, so runs are deterministic.</summary>
        public static float captureDeltaTime = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Nothing here reads this value; in Unity it caps deltaTime, and so the number of fixed
        /// steps run in one frame.
        /// </summary>
        public static float maximumDeltaTime = 0.3333333f;
        public static int frameCount { get; internal set; }
        public static float time { get { return inFixedStep ? m_FixedTime : m_Time; } internal set { m_Time = value; } }
        public static float fixedTime { get { return m_FixedTime; } internal set { m_FixedTime = value; } }
        /// <summary>
        /// Outside a fixed step this is captureDeltaTime times timeScale on every frame, with no
        /// clamp; in Unity captureDeltaTime defaults to 0, which makes deltaTime the measured frame
        /// time capped by maximumDeltaTime.
        /// </summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : captureDeltaTime * timeScale; } }
        public static float unscaledDeltaTime { get { return captureDeltaTime; } }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// This is the sum of stepped frame lengths, not wall-clock time as in Unity, so it stands
        /// still between Step calls however long they take.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return m_Time - levelLoadTime; } }
        internal static float levelLoadTime;

        internal static void ResetState()
        {
            fixedAccumulator = 0; inFixedStep = false; m_Time = m_FixedTime = 0; unscaledTime = 0; frameCount = 0;
            captureDeltaTime = 1f / 60f; timeScale = 1f; fixedDeltaTime = 0.02f; levelLoadTime = 0;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        static void Write(LogType type, object message)
        {
            var line = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
            EngineHost.log.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is dropped, as in every overload that takes one; Unity uses it to
        /// highlight that object when the console entry is selected.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// These draw nothing here; Unity shows such lines in the Scene view, and in the Game view
        /// when gizmos are on.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>
    /// The host's surface: what the engine itself would do (reset the world, step frames, register scenes and
    /// prefabs; input, microphone and network parts live beside their subsystems). Used by the player and the tests.
    /// </summary>
    public static partial class EngineHost
    {
        internal static readonly List<string> log = new List<string>();
        /// <summary>Every line written through Debug since the last reset.</summary>
        public static IList<string> Log { get { return log; } }

        /// <summary>Destroys every object and resets time, input, physics, scenes and registered resources.</summary>
        public static void ResetWorld()
        {
            Engine.Reset();
            Input.ResetState();
            Physics2D.ResetState();
            SceneManagement.SceneManager.ResetState();
            Resources.ResetState();
            EventSystems.EventSystem.ResetState();
        }

        /// <summary>Makes a hierarchy built in code (inactive while it is filled) a prefab: it leaves the world and never runs; Instantiate gives active clones.</summary>
        public static T MakePrefab<T>(T prefab) where T : Object
        {
            var go = prefab as GameObject ?? (prefab as Component).gameObject;
            go.MakePrefabAsset();
            return prefab;
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Step(); }
        public static void StepSeconds(float seconds)
        {
            float end = Time.time + seconds - 1e-5f;
            while (Time.time < end) Engine.Step();
        }
    }
}
