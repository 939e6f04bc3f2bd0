// Part of the engine stand-in: the scene, the frame loop, messages, coroutines and invokes, and the
// small API the host and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;

        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<GameObject> _scene = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, double due)> _invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<GameObject> _toDestroy = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static string _pendingLoad;
        private static bool _building;
        private static int _frame;

        /// <summary>Log lines: "♪ clip", "scene: NAME", "error: ...".</summary>
        public static event Action<string> Log;

        public static string ActiveScene { get; private set; }

        /// <summary>Every scene object, active or not, in creation order.</summary>
        public static IReadOnlyList<GameObject> SceneObjects => _scene;

        public static void RegisterScene(string name, Action build) => _builders[name] = build;

        public static void Write(string line) => Log?.Invoke(line);

        /// <summary>Starts afresh: time, input and physics reset, then the scene loads.</summary>
        public static void Start(string sceneName)
        {
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            Load(sceneName);
        }

        /// <summary>Marks an object the builder made, and its children, as a prefab: out of the scene.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (var go in root.Hierarchy())
            {
                go.isPrefab = true;
                _scene.Remove(go);
            }
            return root;
        }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / FrameSeconds); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            _frame++;
            Time.Advance(FrameSeconds);
            foreach (var behaviour in Live())
            {
                EnsureStarted(behaviour);
            }
            while (Time.NextFixedStep())
            {
                foreach (var behaviour in Live())
                {
                    EnsureStarted(behaviour);
                    Call(behaviour, "FixedUpdate");
                }
                Physics2D.Step();
            }
            foreach (var behaviour in Live())
            {
                EnsureStarted(behaviour);
                // Frame sends Update but never LateUpdate, unlike Unity, which calls LateUpdate on
                // enabled behaviours each frame after Update.
                Call(behaviour, "Update");
            }
            RunCoroutines();
            RunInvokes();
            foreach (var animator in _scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Animator>()).ToList())
            {
                animator.Advance(Time.deltaTime);
            }
            foreach (var go in _toDestroy.ToList())
            {
                DestroyNow(go);
            }
            _toDestroy.Clear();
            Input.EndFrame();
            if (_pendingLoad != null)
            {
                Load(_pendingLoad);
            }
        }

        internal static void RequestLoad(string sceneName) => _pendingLoad = sceneName;

        private static void Load(string sceneName)
        {
            _pendingLoad = null;
            foreach (var go in _scene.ToList())
            {
                DestroyNow(go);
            }
            _scene.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _toDestroy.Clear();
            Time.LevelLoaded();
            ActiveScene = sceneName;
            Write($"scene: {sceneName}");
            _building = true;
            try
            {
                _builders[sceneName]();
            }
            finally
            {
                _building = false;
            }
            foreach (var go in _scene.ToList().Where(g => g.activeInHierarchy))
            {
                Wake(go);
            }
        }

        private static IEnumerable<MonoBehaviour> Live() =>
            _scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();

        private static bool IsLive(MonoBehaviour b) => !b.gameObject.destroyed && !b.gameObject.isPrefab && b.gameObject.activeInHierarchy;

        private static void EnsureStarted(MonoBehaviour behaviour)
        {
            if (!behaviour.started && IsLive(behaviour) && behaviour.enabled)
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
        }

        /// <summary>Awake (once) and OnEnable for the behaviours of one active object.</summary>
        private static void Wake(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!IsLive(behaviour))
                {
                    return;
                }
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                if (behaviour.enabled)
                {
                    Call(behaviour, "OnEnable");
                }
            }
        }

        internal static void Created(GameObject go)
        {
            _scene.Add(go);
        }

        internal static void Added(Component component)
        {
            if (!_building && component is MonoBehaviour && _scene.Contains(component.gameObject) && component.gameObject.activeInHierarchy)
            {
                Wake(component.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (_building || go.isPrefab || !_scene.Contains(go))
            {
                return;
            }
            foreach (var member in go.Hierarchy())
            {
                if (active && member.activeInHierarchy)
                {
                    Wake(member);
                }
                else if (!active)
                {
                    // Deactivating an object only drops its coroutines in this stub; Unity also
                    // calls OnDisable on its enabled behaviours, which never happens here.
                    _coroutines.RemoveAll(c => c.owner.gameObject == member);
                }
            }
        }

        /// <summary>Calls a message by name if the behaviour's class, or a base class, has it; errors are logged.</summary>
        internal static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            var method = Find(behaviour.GetType(), name, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Write($"error: {e.InnerException.GetType().Name}: {e.InnerException.Message} ({behaviour.GetType().Name}.{name})");
            }
        }

        private static MethodInfo Find(Type type, string name, int parameters)
        {
            if (!_methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                _methods[(type, name)] = method;
            }
            return method;
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var root = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(root, map);
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
            }
            foreach (var pair in map.Where(p => p.Value is MonoBehaviour))
            {
                foreach (var field in MonoBehaviour.InspectorFields(pair.Value.GetType()))
                {
                    if (field.GetValue(pair.Value) is Object target && map.TryGetValue(target, out var counterpart))
                    {
                        field.SetValue(pair.Value, counterpart);
                    }
                }
            }
            foreach (var go in copy.Hierarchy().Where(g => g.activeInHierarchy))
            {
                Wake(go);
            }
            return (T)map[original];
        }

        private static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original);
            map[original] = copy;
            foreach (var component in original.components)
            {
                var componentCopy = component.CloneFor(copy);
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            _scene.Add(copy);
            foreach (var child in original.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void Destroy(GameObject go)
        {
            if (go != null && !_toDestroy.Contains(go))
            {
                _toDestroy.Add(go);
            }
        }

        private static void DestroyNow(GameObject root)
        {
            if (root.destroyed)
            {
                return;
            }
            foreach (var go in root.Hierarchy().ToList())
            {
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
                {
                    // Destroying sends OnDestroy to awoken behaviours with no OnDisable first,
                    // unlike Unity, which calls OnDisable on active, enabled behaviours before
                    // OnDestroy.
                    Call(behaviour, "OnDestroy");
                }
                go.destroyed = true;
                _scene.Remove(go);
                _coroutines.RemoveAll(c => c.owner.gameObject == go);
                _invokes.RemoveAll(i => i.owner.gameObject == go);
            }
            root.transform.SetParent(null, true);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Runs a coroutine to its next yield; a nested enumerator runs inside it until it ends.</summary>
        private static void Step(Coroutine coroutine)
        {
            coroutine.lastFrame = _frame;
            while (!coroutine.done)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Write($"error: {e.GetType().Name}: {e.Message} (coroutine of {coroutine.owner.GetType().Name})");
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.wait = top.Current;
                coroutine.waitUntil = top.Current is WaitForSeconds w ? Time.timeD + w.seconds : 0;
                return;
            }
        }

        private static void RunCoroutines()
        {
            foreach (var coroutine in _coroutines.ToList())
            {
                var ready = coroutine.wait is WaitForSeconds ? Time.timeD >= coroutine.waitUntil
                    : coroutine.wait is AsyncOperation operation ? operation.isDone
                    : true;
                if (!coroutine.done && coroutine.lastFrame != _frame && ready)
                {
                    Step(coroutine);
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float seconds) => _invokes.Add((owner, method, Time.timeD + seconds));

        internal static void CancelInvoke(MonoBehaviour owner) => _invokes.RemoveAll(i => i.owner == owner);

        private static void RunInvokes()
        {
            foreach (var due in _invokes.Where(i => Time.timeD >= i.due).ToList())
            {
                _invokes.Remove(due);
                Call(due.owner, due.method);
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double waitUntil;
        internal int lastFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        internal static double timeD, fixedTimeD;

        public static float timeScale { get; set; } = 1f;
        public static float time => (float)timeD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        /// <summary>
        /// Fixed at 0.02 and read-only in this stub, unlike Unity, where fixedDeltaTime can be set;
        /// NextFixedStep also uses 0.02 directly.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        internal static void Reset()
        {
            timeD = fixedTimeD = 0;
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = unscaledTime = timeSinceLevelLoad = 0f;
        }

        internal static void LevelLoaded() => timeSinceLevelLoad = 0f;

        internal static void Advance(float unscaled)
        {
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            deltaTime = unscaled * timeScale;
            timeD += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static bool NextFixedStep()
        {
            if (fixedTimeD + 0.02 > timeD + 1e-9)
            {
                return false;
            }
            fixedTimeD += 0.02;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the current (or next) frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
