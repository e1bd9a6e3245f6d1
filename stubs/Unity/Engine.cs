// Stand-in for the Unity engine (UnityEngine): the player loop (Engine, not a Unity class: the start and the tests drive it),
// the script lifecycle, coroutines, Time and Input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FRAME_TIME = 1f / 60f;

        // Settings the start sets before anything else.
        public static string deviceId = "stand-in-device";
        public static bool networkReachable = true;
        public static string resourceFolder = AppContext.BaseDirectory + "/Resources";
        public static List<string> openedUrls = new List<string>();

        internal static double time;
        internal static int frameCount;
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<KeyValuePair<double, Action>> scheduled = new List<KeyValuePair<double, Action>>();
        static readonly object inFlightLock = new object();
        static int inFlight;
        static Thread frameThread;
        static readonly FrameScheduler scheduler = new FrameScheduler();

        // One frame of FRAME_TIME game time. All its work runs in a task on the engine's scheduler, so script code sees
        // TaskScheduler.Current == that scheduler and its ContinueWith continuations come back to a later Frame on this thread.
        public static void Frame()
        {
            frameThread = Thread.CurrentThread;
            var task = new Task(FrameWork);
            task.RunSynchronously(scheduler);
            if (task.IsFaulted) throw task.Exception.InnerException;
        }

        // Frames until `seconds` of game time have passed (at least one). Before each frame it waits, in real time and at most
        // 20 s, while a web request or a tracked task is in flight.
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FRAME_TIME - 0.001));
            for (int i = 0; i < frames; i++)
            {
                DateTime deadline = DateTime.UtcNow.AddSeconds(20);
                lock (inFlightLock)
                {
                    for (TimeSpan left; inFlight > 0 && (left = deadline - DateTime.UtcNow) > TimeSpan.Zero;) Monitor.Wait(inFlightLock, left);
                }
                Frame();
            }
        }

        // Queues work for the frame loop (thread-safe).
        public static void Post(Action action) { posted.Enqueue(action); }

        // Counts the task as in flight (see Run) until it ends. The count drops synchronously after the task's other
        // continuations were queued (the runtime queues asynchronous continuations first), so they are in the next frame.
        public static void Track(Task task)
        {
            lock (inFlightLock) inFlight++;
            task.ContinueWith(t => Done(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        internal static void Started() { lock (inFlightLock) inFlight++; }

        internal static void Done()
        {
            lock (inFlightLock) { inFlight--; Monitor.PulseAll(inFlightLock); }
        }

        // Runs the action on the frame loop once game time has advanced by delaySeconds.
        public static void Schedule(float delaySeconds, Action action)
        {
            lock (scheduled) scheduled.Add(new KeyValuePair<double, Action>(time + delaySeconds, action));
        }

        // Input.GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key) { lock (keysPressed) keysPressed.Add(key); }

        static void FrameWork()
        {
            time += FRAME_TIME;
            frameCount++;
            lock (keysPressed) { keysDown = keysPressed; keysPressed = new HashSet<KeyCode>(); }

            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--) Safe(action);
            List<Action> due = new List<Action>();
            lock (scheduled)
            {
                scheduled.Sort((a, b) => a.Key.CompareTo(b.Key));
                while (scheduled.Count > 0 && scheduled[0].Key <= time + 1e-6) { due.Add(scheduled[0].Value); scheduled.RemoveAt(0); }
            }
            foreach (var action in due) Safe(action);

            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (!b.isOn || b.started) continue;
                    b.started = any = true;
                    Call(b, Messages(b).start);
                }
            }
            foreach (var b in behaviours.ToArray())
                if (b.isOn && b.started) Call(b, Messages(b).update);

            foreach (var c in coroutines.ToArray()) c.Resume();

            var destroy = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in destroy) DestroyNow(o);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.finished);
            keysDown = new HashSet<KeyCode>();
        }

        static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- lifecycle ----

        internal class MessageSet { public MethodInfo awake, onEnable, onDisable, start, update, onDestroy; }

        static readonly Dictionary<Type, MessageSet> messageCache = new Dictionary<Type, MessageSet>();

        static MessageSet Messages(MonoBehaviour b)
        {
            if (messageCache.TryGetValue(b.GetType(), out var set)) return set;
            set = new MessageSet
            {
                awake = Find(b.GetType(), "Awake"), onEnable = Find(b.GetType(), "OnEnable"), onDisable = Find(b.GetType(), "OnDisable"),
                start = Find(b.GetType(), "Start"), update = Find(b.GetType(), "Update"), onDestroy = Find(b.GetType(), "OnDestroy"),
            };
            return messageCache[b.GetType()] = set;
        }

        static MethodInfo Find(Type type, string name)
        {
            for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        static void Call(MonoBehaviour b, MethodInfo m)
        {
            if (m == null || b.destroyed) return;
            try
            {
                if (m.Invoke(b, null) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // After an object's activity may have changed (SetActive, SetParent, Instantiate): Awake on first activation, OnEnable or
        // OnDisable on each change; deactivation stops the coroutines. Each object's components, then its children.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b) RefreshBehaviour(b);
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, Messages(b).awake);
            }
            bool active = b.gameObject.activeInHierarchy;
            if (!active) b.StopAllCoroutines();
            if (active && !b.isOn)
            {
                b.isOn = true;
                Call(b, Messages(b).onEnable);
            }
            else if (b.isOn && !active)
            {
                b.isOn = false;
                Call(b, Messages(b).onDisable);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var parent = go.transform.parentTransform;
                if (parent != null) parent.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else if (!(o is Component)) o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components) DestroyComponent(c);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (b.isOn) { b.isOn = false; Call(b, Messages(b).onDisable); }
                if (b.awoken) Call(b, Messages(b).onDestroy);
            }
            c.destroyed = true;
        }

        // The engine's serialization rule (Instantiate, JsonUtility): public or [SerializeField] instance fields, not
        // [NonSerialized] or readonly, of a serializable type (no dictionaries, sets or properties).
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0]);
            return (t.IsValueType || t.IsClass) && t.IsDefined(typeof(SerializableAttribute), false)
                || t.IsValueType && t.Namespace == "UnityEngine" || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        class FrameScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) { Post(() => TryExecuteTask(task)); }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread == frameThread && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks() { return null; }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A running coroutine: steps once per frame (after Update) while what it yielded is ready: null (the next frame),
    // WaitForSeconds (game time), an AsyncOperation (until done), another Coroutine (until it ends); a yielded
    // IEnumerator runs nested at once.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        double until;
        int lastFrame = -1;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        internal void Resume()
        {
            if (finished || lastFrame == Engine.frameCount) return;
            bool ready = waitFor is WaitForSeconds ? Engine.time >= until - 1e-6
                : waitFor is AsyncOperation op ? op.isDone
                : waitFor is Coroutine c ? c.finished
                : true;
            if (ready) Run();
        }

        internal void Run()
        {
            lastFrame = Engine.frameCount;
            waitFor = null;
            while (!finished && stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!moved) { stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = top.Current;
                if (waitFor is WaitForSeconds w) until = Engine.time + w.seconds;
                return;
            }
            Stop();
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FRAME_TIME; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }
}
