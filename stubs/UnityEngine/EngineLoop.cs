// Stand-in for Unity's player loop: the host drives frames with EngineLoop.Step and loads scenes by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> PendingAwake = new List<MonoBehaviour>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly List<Timer> Timers = new List<Timer>();
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static string _sceneToLoad;
        private static bool _loading;
        private static bool _inLoad;

        /// <summary>Every exception a life-cycle call, coroutine or frame hook threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Hooks that run each frame after Update (Zenject tickables, DOTween) and after LateUpdate.</summary>
        public static event Action OnUpdate;
        public static event Action OnLateUpdate;
        /// <summary>Runs when a scene ends, before its objects are destroyed (Zenject disposes its containers).</summary>
        public static event Action<string> SceneEnding;

        /// <summary>
        /// Every frame advances time by this fixed step, so deltaTime does not vary with load as it
        /// does in Unity.
        /// </summary>
        public static float FrameTime = 1f / 30f;
        public static bool InFrame { get; private set; }

        public static void RegisterScene(string name, Action builder) => Builders[name] = builder;

        /// <summary>Forgets every object, hook and scene: a fresh engine (tests start each run with one).</summary>
        public static void Reset()
        {
            foreach (var root in Roots.ToArray()) DestroyNow(root);
            Roots.Clear();
            Behaviours.Clear();
            PendingAwake.Clear();
            PendingDestroy.Clear();
            Timers.Clear();
            Builders.Clear();
            Exceptions.Clear();
            OnUpdate = null;
            OnLateUpdate = null;
            SceneEnding = null;
            _sceneToLoad = null;
            _inLoad = false;
            SceneManager.Reset();
            Time.Reset();
            Application.Reset();
            Screen.Reset();
            Physics.Reset();
            Handheld.Reset();
            Input.Reset();
            AndroidJavaClass.Calls.Clear();
            PlayerPrefs.Reload();
        }

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++) Frame();
        }

        /// <summary>
        /// Frame calls no FixedUpdate, unlike Unity, which runs it on a fixed timestep between
        /// frames.
        /// </summary>
        private static void Frame()
        {
            InFrame = true;
            Time.Advance(FrameTime);
            foreach (var b in Behaviours.ToArray())
            {
                if (b.Started || !b.isActiveAndEnabled) continue;
                b.Started = true;
                Call(b, "Start");
            }
            Physics.SendTriggers();
            foreach (var b in Behaviours.ToArray())
                if (b.isActiveAndEnabled) Call(b, "Update");
            Guard(OnUpdate);
            RunTimers();
            Resume(false);
            foreach (var b in Behaviours.ToArray())
                if (b.isActiveAndEnabled) Call(b, "LateUpdate");
            Guard(OnLateUpdate);
            Resume(true);
            FlushDestroyed();
            InFrame = false;
            if (_sceneToLoad != null)
            {
                var scene = _sceneToLoad;
                _sceneToLoad = null;
                LoadNow(scene);
            }
            PlayerPrefs.Flush();
        }

        private static void Guard(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action hook in hooks.GetInvocationList())
            {
                try { hook(); }
                catch (Exception e) { Report(e); }
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // --- scenes ---

        internal static void RequestLoad(string scene)
        {
            if (!Builders.ContainsKey(scene)) throw new ArgumentException($"Scene '{scene}' couldn't be loaded because it has not been added to the build settings");
            // Outside a frame, the new scene is built during this call; Unity's LoadScene finishes
            // only in a later frame.
            if (InFrame || _inLoad) _sceneToLoad = scene;
            else LoadNow(scene);
        }

        private static void LoadNow(string scene)
        {
            _inLoad = true;
            var previous = SceneManager.GetActiveScene();
            if (previous.isLoaded)
            {
                SceneEnding?.Invoke(previous.name);
                foreach (var root in Roots.ToArray())
                    if (!root.Persistent) DestroyNow(root);
                SceneManager.Unloaded(previous);
            }
            SceneManager.Activate(scene);
            _loading = true;
            try { Builders[scene](); }
            finally { _loading = false; }
            WakePending();
            try { SceneManager.Loaded(SceneManager.GetActiveScene()); }
            finally { _inLoad = false; }
        }

        private static void WakePending()
        {
            var pending = PendingAwake.OrderBy(Order).ToList();
            PendingAwake.Clear();
            foreach (var b in pending) Wake(b);
        }

        private static int Order(MonoBehaviour b) =>
            b.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static void AddRoot(GameObject go)
        {
            if (!Roots.Contains(go)) Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => Roots.Remove(go);

        // --- life cycle ---

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!c.gameObject.InScene) return;
            Behaviours.Add(b);
            if (!c.gameObject.activeInHierarchy) return;
            if (_loading) PendingAwake.Add(b);
            else Wake(b);
        }

        /// <summary>Components of a finished clone join the scene (Awake/OnEnable for the active ones).</summary>
        internal static void CloneAdded(GameObject root)
        {
            if (!root.InScene) return;
            var all = root.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (var b in all) Behaviours.Add(b);
            foreach (var b in all)
            {
                if (!b.gameObject.activeInHierarchy) continue;
                if (_loading) PendingAwake.Add(b);
                else Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (b.Destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.Awoken)
            {
                b.Awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.OnEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.OnEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour b)
        {
            if (!b.OnEnableCalled) return;
            b.OnEnableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go)
        {
            var behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
            if (go.activeInHierarchy)
            {
                foreach (var b in behaviours)
                    if (!Behaviours.Contains(b) && b.gameObject.InScene) Behaviours.Add(b);
                foreach (var b in behaviours)
                {
                    if (_loading && !b.Awoken) PendingAwake.Add(b);
                    else Wake(b);
                }
                foreach (var animator in go.GetComponentsInChildren<Animator>()) animator.Activated();
            }
            else
            {
                foreach (var b in behaviours)
                {
                    if (b.gameObject.activeInHierarchy) continue;
                    b.StopAllCoroutines();
                    Sleep(b);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || !b.gameObject.activeInHierarchy || !b.Awoken) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
            // Outside a frame and outside a scene build, the object is destroyed at once. Unity
            // always waits until after the current Update loop.
            if (!InFrame && !_loading) FlushDestroyed();
        }

        private static void FlushDestroyed()
        {
            while (PendingDestroy.Count > 0)
            {
                var obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in go.Components.ToArray().Reverse()) DestroyComponent(c);
                    go.transform.parent?.Children.Remove(go.transform);
                    Roots.Remove(go);
                    go.Destroyed = true;
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.Components.Remove(c);
                    break;
                default:
                    // A ScriptableObject or other plain object gets only OnDestroy here. Unity
                    // also calls OnDisable on a ScriptableObject that is destroyed.
                    CallMessage(obj, "OnDestroy");
                    obj.Destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.Destroyed) return;
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                CancelInvoke(b, null);
                Sleep(b);
                if (b.Awoken) Call(b, "OnDestroy");
                Behaviours.Remove(b);
            }
            c.Destroyed = true;
        }

        /// <summary>Calls OnApplicationQuit on every behaviour, as Unity does when the player quits.</summary>
        internal static void Quit()
        {
            foreach (var b in Behaviours.ToArray())
                if (!b.Destroyed) Call(b, "OnApplicationQuit");
            PlayerPrefs.Flush();
        }

        // --- messages ---

        private static MethodInfo Message(Type type, string name)
        {
            if (Messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return Messages[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string name) => CallMessage(b, name);

        internal static void CallMessage(object target, string name, object arg = null)
        {
            var m = Message(target.GetType(), name);
            if (m == null) return;
            try
            {
                var args = m.GetParameters().Length == 0 ? null : new[] { arg };
                var result = m.Invoke(target, args);
                // Any message whose method returns an IEnumerator runs as a coroutine here, Awake
                // and Update included. In Unity only some messages, such as Start, can be
                // coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Report(e); }
        }

        internal static void Send(GameObject go, string name, object arg)
        {
            foreach (var b in go.GetComponents<MonoBehaviour>()) CallMessage(b, name, arg);
        }

        // --- coroutines, Invoke and delayed calls ---

        private static void Resume(bool endOfFrame)
        {
            foreach (var b in Behaviours.ToArray())
            {
                foreach (var c in b.Coroutines.ToArray())
                {
                    if (b.Destroyed || !b.gameObject.activeInHierarchy) break;
                    if (c.Done || c.WaitsForEndOfFrame != endOfFrame || !c.Ready()) continue;
                    c.MoveNext();
                }
                b.Coroutines.RemoveAll(c => c.Done);
            }
        }

        private class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public Action Action;
            public float At;
            public float Repeat;
        }

        internal static void After(float seconds, Action action) =>
            Timers.Add(new Timer { Action = action, At = Time.time + seconds, Repeat = -1f });

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) =>
            Timers.Add(new Timer { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            Timers.RemoveAll(t => t.Owner == (object)owner && (method == null || t.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            Timers.Any(t => t.Owner == (object)owner && t.Method == method);

        private static void RunTimers()
        {
            foreach (var t in Timers.ToArray())
            {
                if (t.At > Time.time + 1e-5f || !Timers.Contains(t)) continue;
                if (t.Repeat > 0f) t.At += t.Repeat;
                else Timers.Remove(t);
                if (t.Owner is null)
                {
                    try { t.Action(); }
                    catch (Exception e) { Report(e); }
                }
                else if (!t.Owner.Destroyed && t.Owner.isActiveAndEnabled) CallMessage(t.Owner, t.Method);
            }
        }
    }

    public class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _current;
        private int _frame;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            Routine = routine;
            MethodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame => _current is WaitForEndOfFrame;

        internal bool Ready()
        {
            if (_frame == Time.frameCount && !WaitsForEndOfFrame) return false;
            switch (_current)
            {
                case WaitForSeconds w: return Time.time + 1e-5f >= w.Until;
                case WaitForSecondsRealtime r: return !r.keepWaiting;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.Done;
                default: return true;
            }
        }

        internal void Stop() => Done = true;

        internal void MoveNext()
        {
            while (!Done)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    Done = true;
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Done = true;
                        return;
                    }
                    continue;
                }
                _current = top.Current;
                _frame = Time.frameCount;
                switch (_current)
                {
                    case IEnumerator nested when !(_current is CustomYieldInstruction):
                        _stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        w.Until = Time.time + w.Seconds;
                        break;
                    case WaitForSecondsRealtime r:
                        r.Start();
                        break;
                }
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Ready treats this like yield null, so the coroutine resumes in the next frame's pass after
    /// Update; Unity resumes it after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        internal float Until;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _seconds;
        private float _until;
        public WaitForSecondsRealtime(float time) { _seconds = time; Start(); }
        internal void Start() => _until = Time.realtimeSinceStartup + _seconds;
        public override bool keepWaiting => Time.realtimeSinceStartup + 1e-5f < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Real time follows the frame steps, not the clock. Unity's realtimeSinceStartup
            // counts wall time however long a frame takes.
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }


        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
