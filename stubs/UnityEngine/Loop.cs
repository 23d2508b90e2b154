// Stand-in for the Unity engine's player loop (not the real engine): MonoBehaviour messages found by name
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause),
// coroutines and Invoke, Time and Input. Time moves only when the host steps a frame; Host is the part the
// start program and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each host Frame runs these steps in order: queued destroys, pending Start calls, as many
    /// FixedUpdate and physics steps as scaled time owes, Update, coroutines, due Invokes,
    /// LateUpdate, particle ticks, end-of-frame coroutines, then destroys again. All scene state
    /// lives in static lists on Engine, and Host.Reset clears them. Unlike Unity, nothing runs
    /// until the host calls Frame, and RuntimeInitializeOnLoadMethod methods run only through
    /// Host.RunInitializers.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, enabledCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.Send(this, methodName), methodName);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(c => c.owner == this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object current;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool stopped, done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        internal static float scaledDelta;
        internal static bool inFixed;
        public static float deltaTime => inFixed ? fixedDeltaTime : scaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unlike Unity, which returns Time.fixedTime inside FixedUpdate, this is advanced only
        /// after the fixed loop, so FixedUpdate still sees the previous frame's time.
        /// </summary>
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Unlike Unity's wall-clock value, this moves only by the host's frame time and by
        /// AdvanceRealtime.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode { None, Space, LeftControl }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    /// <summary>
    /// The host's side of the engine: what play/ and the tests call to run the game. Not part of Unity.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>Where the device's own lines go: the speaker, the ads, the browser, the motor.</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>Raised by Reset, so each library stand-in can drop what it kept.</summary>
        public static event Action Resetting;
        public static bool Paused { get; private set; }

        public static void Frame() => Engine.Frame(FrameTime);
        public static void Run(float seconds)
        {
            // Run(1f) steps 60 frames: the 0.001 keeps float error in seconds / FrameTime from
            // rounding up to 61, and zero or negative seconds step none.
            for (int i = (int)Math.Ceiling(seconds / FrameTime - 0.001f); i > 0; i--) Frame();
        }
        public static void Press(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
        public static void Release(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            Paused = paused;
            foreach (var mb in Engine.behaviours.ToList())
                if (mb.awoken && mb.isActiveAndEnabled) Engine.Send(mb, "OnApplicationPause", paused);
        }

        /// <summary>Time passing with no frame run, as while the app is in the background.</summary>
        public static void AdvanceRealtime(float seconds) => Time.realtimeSinceStartup += seconds;

        public static void RunInitializers(Assembly assembly, RuntimeInitializeLoadType loadType)
        {
            foreach (var m in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == loadType)
                    m.Invoke(null, null);
        }

        /// <summary>Drops the whole scene and starts time again, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (var g in Engine.objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.pendingStart.Clear();
            Engine.destroyQueue.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.fixedAccumulator = 0;
            Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
            Time.time = Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1f;
            Paused = false;
            Physics.touching.Clear();
            // Setting the path drops the values kept in memory, so the file is read again.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Resetting?.Invoke();
        }
    }

    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static double fixedAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message by name; an exception is logged and the game goes on, as in the engine.</summary>
        internal static object Send(Component target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy && !mb.enabledCalled)
            {
                mb.enabledCalled = true;
                Send(mb, "OnEnable");
                if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled && mb.go.activeInHierarchy) Wake(mb);
            else if (!mb.enabled) Disable(mb);
        }

        internal static void HierarchyChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToList())
            {
                if (active != go.activeInHierarchy) return;
                if (active) Wake(c);
                else if (c is MonoBehaviour mb) Disable(mb);
            }
            if (!active) StopCoroutines(c => c.owner.go == go);
            foreach (var child in go.transform.children.ToList())
                if (child.go.activeSelf && active == go.activeInHierarchy) HierarchyChanged(child.go, active);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which)) c.stopped = true;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.current = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (c.current is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.current is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.current is Coroutine inner) return inner.done || inner.stopped;
            if (c.current is WaitUntil until) return until.predicate();
            return Time.frameCount > c.yieldFrame && (!(c.current is WaitForSeconds) || Time.time >= c.resumeTime);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed) c.stopped = true;
                if (!c.stopped && !c.done && Ready(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.Where(i => Time.time >= i.time).ToList())
            {
                invokes.Remove(call);
                if (!call.target.destroyed) Send(call.target, call.method);
            }
        }

        static void RunStarts()
        {
            for (int i = 0; i < pendingStart.Count; i++)
            {
                var mb = pendingStart[i];
                if (mb.destroyed) pendingStart.RemoveAt(i--);
                else if (mb.isActiveAndEnabled)
                {
                    pendingStart.RemoveAt(i--);
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        static void Call(string message)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        internal static void Frame(float dt)
        {
            // What the host's last action destroyed is gone before the frame, as at the end of the frame the action came in.
            DestroyQueued();
            Time.frameCount++;
            Time.realtimeSinceStartup += dt;
            float scaled = dt * Time.timeScale;
            RunStarts();
            fixedAccumulator += scaled;
            // Unlike Unity, no Time.maximumDeltaTime caps the steps owed. At timeScale 1 each 1/60
            // s frame adds about 0.0167, so the 0.02 s step runs on five frames out of six.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Call("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            Time.time += scaled;
            Time.scaledDelta = scaled;
            RunStarts();
            Call("Update");
            RunCoroutines(false);
            RunInvokes();
            Call("LateUpdate");
            foreach (var ps in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<ParticleSystem>().ToList())
                ps.Tick(scaled);
            RunCoroutines(true);
            DestroyQueued();
            Input.down.Clear();
            Input.up.Clear();
        }

        static void DestroyQueued()
        {
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var obj in queue.Where(o => !o.destroyed))
            {
                var tree = obj is GameObject g ? g.transform.Tree().Select(t => t.go).ToList() : new List<GameObject>();
                var comps = obj is Component one ? new List<Component> { one } : tree.SelectMany(t => t.components).ToList();
                foreach (var mb in comps.OfType<MonoBehaviour>()) Disable(mb);
                foreach (var mb in comps.OfType<MonoBehaviour>().Where(m => m.awoken)) Send(mb, "OnDestroy");
                comps.ForEach(c => c.destroyed = true);
                tree.ForEach(t => t.destroyed = true);
                if (obj is Component c1) c1.go.components.Remove(c1);
                else ((GameObject)obj).transform.parentTransform?.children.Remove(((GameObject)obj).transform);
                objects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
        }
    }
}
