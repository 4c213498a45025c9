// Stand-in for the Unity engine (UnityEngine): the frame loop, messages, Invoke, coroutines, Destroy, scene loading and the host-facing Engine class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /*
     * Engine: the host program's and the tests' side of the engine stand-in.
     *   Reset()                        drops every object (no messages), invokes, coroutines, queued destroys, a pending
     *                                  scene load, key presses, posted actions, QuitRequested, Exceptions, ActiveScene
     *                                  and the Application log event handlers; time and frameCount 0,
     *                                  timeScale 1, Random seeded with 0, Screen, platform, version and location back to
     *                                  their defaults. Registered scenes and resources are kept.
     *   ClearRegistrations()           drops the registered scenes and resources.
     *   RegisterScene(name, build)     SceneManager.LoadScene(name) destroys the scene's roots (not DontDestroyOnLoad ones)
     *                                  and runs build; its objects get Awake/OnEnable when build returns, Start next frame.
     *   RegisterResource(path, asset)  Resources.Load(path) returns asset (Load<Sprite> of another path: a blank sprite).
     *   Prefab(name, build)            an asset GameObject (not in the scene, no messages), filled by build(root).
     *   Step(dt)                       one frame: posted actions, time, Start, Update, due Invokes, coroutines, LateUpdate,
     *                                  then queued destroys and a pending scene load. Before the frame it waits (real
     *                                  time, 10 s at most) for WWW requests in flight, so a download ends within a frame.
     *   Run(seconds, dt), RunUntil(condition, maxSeconds, dt)   steps with a fixed dt (default 1/30 s).
     *   Post(action)                   thread-safe; the action runs at the start of the next Step.
     *   PressKey(key)                  Input.GetKeyUp(key) is true during the next frame.
     *   Pause(paused), Focus(focused)  send OnApplicationPause/OnApplicationFocus to every enabled behaviour.
     *   SetLocation(enabledByUser, latitude, longitude, altitude)   what Input.location gives.
     *   HostMap                        URL host -> "127.0.0.1:PORT" for WWW; other ".example" hosts fail at once.
     *   QuitRequested (Application.Quit), LogToConsole, ActiveScene,
     *   Exceptions                     every exception caught in a message, Invoke, coroutine, posted action or event
     *                                  listener, and every one given to Debug.LogException.
     *   Roots()                        the scene's root objects, then the DontDestroyOnLoad ones, in order.
     * The main thread has a SynchronizationContext whose posts run at the start of the next Step.
     */
    public static class Engine
    {
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
        public static bool QuitRequested;
        public static bool LogToConsole = true;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string ActiveScene { get; internal set; } = "";

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Sprite> placeholders = new Dictionary<string, Sprite>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> timedDestroys = new List<KeyValuePair<double, Object>>();
        static readonly List<Action> posted = new List<Action>();
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static readonly object keyLock = new object();
        internal static readonly List<Task> downloads = new List<Task>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, MethodInfo[]> frameMethods = new Dictionary<Type, MethodInfo[]>();

        internal static int deferDepth, assetDepth;
        static bool inFrame, loading;
        static string pendingScene;
        static AsyncOperation pendingOp;
        static long invokeSeq;

        internal static double time, unscaledTime, deltaTime;
        internal static float timeScale = 1f;
        internal static int frameCount;
        internal static System.Random rng = new System.Random(0);

        sealed class Invocation
        {
            public MonoBehaviour target;
            public string name;
            public double due;
            public long seq;
        }

        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(mainContext);
            foreach (var root in roots.ToArray()) MarkDestroyed(root);
            roots.Clear();
            behaviours.Clear();
            cameras.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            lock (posted) posted.Clear();
            lock (keyLock) pendingKeys.Clear();
            keys.Clear();
            lock (downloads) downloads.Clear();
            pendingScene = null;
            pendingOp = null;
            deferDepth = assetDepth = 0;
            inFrame = loading = false;
            QuitRequested = false;
            lock (Exceptions) Exceptions.Clear();
            ActiveScene = "";
            time = unscaledTime = deltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
            // Unity seeds Random from a different value at each start, while here every Reset
            // seeds it with 0, so a run that draws the same numbers repeats exactly.
            rng = new System.Random(0);
            Screen.ResetDefaults();
            Application.ResetDefaults();
            Input.location = new LocationService();
        }

        public static void ClearRegistrations()
        {
            scenes.Clear();
            resources.Clear();
            placeholders.Clear();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            assetDepth++;
            deferDepth++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                assetDepth--;
                deferDepth--;
            }
        }

        public static IEnumerable<GameObject> Roots()
        {
            return roots.Where(g => !g.dontDestroy).Concat(roots.Where(g => g.dontDestroy)).ToList();
        }

        public static void Post(Action a)
        {
            lock (posted) posted.Add(a);
        }

        // The main thread's context, as Unity's: a post runs at the start of the next frame.
        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Engine.Post(() => d(state)); }
        }

        static readonly MainThreadContext mainContext = new MainThreadContext();

        public static void PressKey(KeyCode key)
        {
            lock (keyLock) pendingKeys.Add(key);
        }

        internal static bool IsKey(KeyCode key) { return keys.Contains(key); }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

        public static void Focus(bool focused) { Broadcast("OnApplicationFocus", focused); }

        static void Broadcast(string message, bool value)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed && b.enabledCalled) Call(b, Method(b.GetType(), message, 1), new object[] { value });
            }
        }

        public static void SetLocation(bool enabledByUser, float latitude, float longitude, float altitude)
        {
            Input.location.Set(enabledByUser, latitude, longitude, altitude);
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Step(dt);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 30f)
        {
            for (double t = 0; ; t += dt)
            {
                if (condition()) return true;
                if (t >= maxSeconds - 1e-6) return false;
                Step(dt);
            }
        }

        public static void Step(float dt)
        {
            SynchronizationContext.SetSynchronizationContext(mainContext);
            WaitForDownloads();
            inFrame = true;
            try
            {
                lock (keyLock)
                {
                    keys = pendingKeys;
                    pendingKeys = new HashSet<KeyCode>();
                }
                deltaTime = dt * timeScale;
                time += deltaTime;
                unscaledTime += dt;
                frameCount++;
                Action[] actions;
                lock (posted)
                {
                    actions = posted.ToArray();
                    posted.Clear();
                }
                foreach (var a in actions) Guard(a);

                behaviours.RemoveAll(b => b.destroyed);
                var snapshot = behaviours.ToArray();
                foreach (var b in snapshot)
                {
                    if (!b.destroyed && b.enabledCalled && !b.started)
                    {
                        b.started = true;
                        // A Start declared to return IEnumerator is only invoked here, and the
                        // enumerator it returns is dropped, so its body never runs; Unity runs
                        // such a Start as a coroutine.
                        Call(b, FrameMethods(b.GetType())[0], null);
                    }
                }
                foreach (var b in snapshot)
                {
                    if (!b.destroyed && b.enabledCalled && b.started) Call(b, FrameMethods(b.GetType())[1], null);
                }
                RunInvokes();
                RunCoroutines();
                foreach (var b in snapshot)
                {
                    if (!b.destroyed && b.enabledCalled && b.started) Call(b, FrameMethods(b.GetType())[2], null);
                }
                EndOfFrame();
            }
            finally
            {
                inFrame = false;
                keys.Clear();
            }
        }

        static void WaitForDownloads()
        {
            Task[] tasks;
            lock (downloads)
            {
                downloads.RemoveAll(t => t.IsCompleted);
                tasks = downloads.ToArray();
            }
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(10));
        }

        static void EndOfFrame()
        {
            for (int i = 0; i < timedDestroys.Count; i++)
            {
                if (timedDestroys[i].Key <= time + 1e-6)
                {
                    destroyQueue.Add(timedDestroys[i].Value);
                    timedDestroys.RemoveAt(i--);
                }
            }
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            LoadPending();
        }

        // A method found by name on the type or its bases up to MonoBehaviour (any visibility, most derived first).
        // kind 0: no parameters; 1: one bool parameter; 2: no or one parameter.
        internal static MethodInfo Method(Type type, string name, int kind)
        {
            var key = (type, name, kind);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (kind == 0 ? ps.Length == 0 : kind == 1 ? ps.Length == 1 && ps[0].ParameterType == typeof(bool) : ps.Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        // Start, Update and LateUpdate of a type.
        static MethodInfo[] FrameMethods(Type t)
        {
            if (!frameMethods.TryGetValue(t, out var m))
            {
                frameMethods[t] = m = new[] { Method(t, "Start", 0), Method(t, "Update", 0), Method(t, "LateUpdate", 0) };
            }
            return m;
        }

        static void Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return;
            try
            {
                m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        // ---- object bookkeeping ----

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Camera cam) cameras.Add(cam);
        }

        internal static void AddRoot(GameObject go)
        {
            roots.Add(go);
            go.inRoots = true;
        }

        // Moves t under p (or to the scene root) without messages or position changes.
        internal static void Link(Transform t, Transform p)
        {
            if (t.parentT != null) t.parentT.children.Remove(t);
            else if (t.go.inRoots)
            {
                roots.Remove(t.go);
                t.go.inRoots = false;
            }
            t.parentT = p;
            if (p != null) p.children.Add(t);
            else if (!t.go.asset) AddRoot(t.go);
        }

        internal static IEnumerable<Component> SceneComponents()
        {
            var stack = new Stack<GameObject>(Roots().Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (!go.activeSelfFlag) continue;
                foreach (var c in go.components.ToArray()) yield return c;
                for (int i = go.transformRef.children.Count - 1; i >= 0; i--) stack.Push(go.transformRef.children[i].go);
            }
        }

        internal static Camera MainCamera()
        {
            foreach (var c in cameras)
            {
                if (!c.destroyed && c.enabledFlag && c.go.tag == "MainCamera" && c.go.activeInHierarchy && c.go.InScene) return c;
            }
            return null;
        }

        // Brings the messages of every behaviour in the hierarchy up to date (Awake, OnEnable, OnDisable), parents first.
        internal static void Refresh(GameObject go)
        {
            if (deferDepth > 0 || go.destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            }
            foreach (var child in go.transformRef.children.ToArray()) Refresh(child.go);
        }

        internal static void RefreshBehaviour(MonoBehaviour b)
        {
            while (deferDepth == 0 && !b.destroyed)
            {
                bool active = !b.dying && b.go.activeInHierarchy && b.go.InScene;
                if (!active) StopCoroutines(b, null, null);
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, Method(b.GetType(), "Awake", 0), null);
                    continue;
                }
                bool live = active && b.enabledFlag;
                if (live == b.enabledCalled) break;
                b.enabledCalled = live;
                Call(b, Method(b.GetType(), live ? "OnEnable" : "OnDisable", 0), null);
            }
        }

        // ---- SendMessage, Invoke ----

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = Method(c.GetType(), name, 2);
                    if (m == null) continue;
                    received = true;
                    Call(c, m, m.GetParameters().Length == 0 ? null : new[] { hasValue ? value : null });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void AddInvoke(MonoBehaviour target, string name, float delay)
        {
            invokes.Add(new Invocation { target = target, name = name, due = time + delay, seq = invokeSeq++ });
        }

        static void RunInvokes()
        {
            var due = invokes.Where(i => i.due <= time + 1e-6).OrderBy(i => i.due).ThenBy(i => i.seq).ToList();
            invokes.RemoveAll(i => i.due <= time + 1e-6);
            foreach (var i in due)
            {
                if (i.target.destroyed) continue;
                var m = Method(i.target.GetType(), i.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.name + " couldn't be called.");
                else Call(i.target, m, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine co)
        {
            foreach (var c in coroutines)
            {
                if (c.owner == owner && (routine == null || c.routine == routine) && (co == null || c == co)) c.done = true;
            }
        }

        // Runs the coroutine until its next wait (or its end). A yielded IEnumerator runs nested at once.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    c.done = true;
                    Report(e);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.frame = frameCount + 1;
                if (y is WaitForSeconds w) c.until = time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (frameCount < c.frame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return time >= c.until - 1e-6;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                // Any value that reaches this case, null included, resumes in the next frame's
                // coroutine pass, after Update and before LateUpdate. For null that is also
                // Unity's timing, but Unity resumes a WaitForEndOfFrame at the end of the frame in
                // which it was yielded.
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                var o = c.owner;
                if (o.destroyed || o.dying || !o.go.activeInHierarchy || !o.go.InScene)
                {
                    c.done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    c.done = true;
                    Report(e);
                    continue;
                }
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object o, float t)
        {
            if (o == null) return;
            if (t > 0f) timedDestroys.Add(new KeyValuePair<double, Object>(time + t, o));
            else destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null || o.dying) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                {
                    g.dying = true;
                    foreach (var c in g.components) c.dying = true;
                }
                Refresh(go);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, Method(mb.GetType(), "OnDestroy", 0), null);
                    }
                }
                var t = go.transformRef;
                if (t.parentT != null) t.parentT.children.Remove(t);
                t.parentT = null;
                roots.Remove(go);
                go.inRoots = false;
                MarkDestroyed(go);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                    if (mb.awoken) Call(mb, Method(mb.GetType(), "OnDestroy", 0), null);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transformRef.children) Collect(child.go, all);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transformRef.children) MarkDestroyed(child.go);
        }

        // ---- scenes ----

        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pendingScene = name;
            pendingOp = op;
            // Unity completes a LoadScene in the next frame. Here a synchronous call made outside
            // Step loads the scene at once, and one made during a frame loads it in that frame's
            // EndOfFrame, after LateUpdate and the queued destroys.
            if (op == null && !inFrame) LoadPending();
        }

        static void LoadPending()
        {
            if (loading) return;
            loading = true;
            try
            {
                while (pendingScene != null)
                {
                    var name = pendingScene;
                    var op = pendingOp;
                    if (op != null && !op.allowSceneActivation)
                    {
                        break;
                    }
                    pendingScene = null;
                    pendingOp = null;
                    foreach (var root in roots.ToArray())
                    {
                        if (!root.dontDestroy) DestroyNow(root);
                    }
                    ActiveScene = name;
                    deferDepth++;
                    try
                    {
                        scenes[name]();
                    }
                    finally
                    {
                        deferDepth--;
                    }
                    foreach (var root in roots.ToArray()) Refresh(root);
                    op?.Complete();
                }
            }
            finally
            {
                loading = false;
            }
        }

        // ---- downloads ----

        // The URL with its host replaced as HostMap says; null (with an error) for an unmapped ".example" host.
        internal static string MapUrl(string url, out string error)
        {
            error = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u))
            {
                error = "Invalid URL: " + url;
                return null;
            }
            if (HostMap.TryGetValue(u.Authority, out var to) || HostMap.TryGetValue(u.Host, out to))
            {
                var b = new UriBuilder(u);
                int colon = to.LastIndexOf(':');
                b.Host = colon < 0 ? to : to.Substring(0, colon);
                if (colon >= 0) b.Port = int.Parse(to.Substring(colon + 1));
                return b.Uri.AbsoluteUri;
            }
            if (u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
            {
                error = "Cannot resolve destination host";
                return null;
            }
            return url;
        }
    }
}
