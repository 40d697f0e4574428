// Stand-in for the Unity player: the player loop (Awake, OnEnable, Start, FixedUpdate, Update,
// Invoke, coroutines, LateUpdate, OnDisable, OnDestroy), scene loading, Time, Input, Screen,
// Application, Debug, PlayerPrefs, RenderSettings and AudioListener. Not Unity's code. The host
// program (example/) drives it through the Host class: it registers scene builders, runs frames
// and feeds touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the stand-in: what the Unity player itself would do.</summary>
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Timed> timed = new List<Timed>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static int pendingScene = -1;
        static bool building;
        static float fixedAccumulator;

        /// <summary>Exceptions thrown by scripts: logged and kept, and the frame goes on, as in Unity.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int ActiveScene { get; private set; } = -1;

        class Timed
        {
            public Object owner;
            public string method;
            public Action action;
            public float at, repeat;
            public bool cancelled;
        }

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>Removes every object and everything scheduled; time starts again at 0.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); colliders.Clear(); cameras.Clear();
            timed.Clear(); routines.Clear(); destroys.Clear(); Errors.Clear();
            Physics.Clear();
            pendingScene = -1; ActiveScene = -1; fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            Application.targetFrameRate = -1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.OpenedURLs.Clear();
            AudioListener.volume = 1f;
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end) Step();
        }

        public static void Press(float x, float y) { Input.Feed(new Vector3(x, y, 0), true); Step(); }
        public static void Drag(float x, float y) { Input.Feed(new Vector3(x, y, 0), true); Step(); }
        public static void Release() { Input.Feed(Input.mousePosition, false); Step(); }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy && mb.enabled) Message(mb, "OnApplicationPause", paused);
        }

        public static void Quit() => PlayerPrefs.Save();

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Every frame here lasts exactly 1/60 s, or 1/targetFrameRate, while Unity measures
            // the time that really passed.
            float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachLive("FixedUpdate");
                Physics.Simulate();
            }
            Time.deltaTime = dt;
            Time.time += dt;
            RunStarts();
            ForEachLive("Update");
            RunTimed();
            RunRoutines(null);
            ForEachLive("LateUpdate");
            RunRoutines(typeof(WaitForEndOfFrame));
            RunDestroys();
            if (pendingScene >= 0) ApplySceneLoad();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.hasStarted && mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.hasStarted = true;
                    Message(mb, "Start");
                }
        }

        static void ForEachLive(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.hasStarted && mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) Message(mb, method);
        }

        #region messages
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methodCache.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            methodCache[(type, name, argCount)] = found;
            return found;
        }

        /// <summary>Calls a message by name, private or not, as Unity does; false when the script has none.</summary>
        internal static bool Message(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null && args.Length == 1) m = FindMethod(target.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) StartRoutine(target, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return true;
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
        #endregion

        #region object lifetime
        internal static void ObjectCreated(GameObject go) => objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb:
                    behaviours.Add(mb);
                    if (!building && mb.gameObject.activeInHierarchy) { Awake(mb); if (mb.enabled) Enable(mb); }
                    break;
                case Collider col: colliders.Add(col); break;
                case Camera cam: cameras.Add(cam); break;
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Message(mb, "Awake");
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.live || mb.destroyed) return;
            mb.live = true;
            Message(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            Message(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || building) return;
            if (b is MonoBehaviour mb)
            {
                if (!mb.awoken) return;
                if (mb.enabled) Enable(mb); else Disable(mb);
            }
            else if (b is Animator anim && !anim.enabled) anim.Rebind();
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go, bool root = false)
        {
            if (!go.activeSelf && !root) yield break;
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in ActiveSubtree(child.gameObject)) yield return g;
        }

        internal static void Activated(GameObject go)
        {
            if (building) return;
            foreach (GameObject g in ActiveSubtree(go).ToList()) WakeObject(g);
        }

        static void WakeObject(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!g.activeInHierarchy || c.destroyed) continue;
                if (c is MonoBehaviour mb) { Awake(mb); if (mb.enabled && g.activeInHierarchy) Enable(mb); }
                else if (c is Animator anim && anim.enabled) anim.PlayDefault();
            }
        }

        internal static void Deactivated(GameObject go)
        {
            if (building) return;
            // go itself is already inactive here; it and its active children were live until now.
            foreach (GameObject g in ActiveSubtree(go, true).ToList())
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb) { Disable(mb); StopRoutine(mb, null); }
                    else if (c is Animator anim) anim.Rebind();
                }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            var due = destroys.Where(d => d.at <= Time.time + 1e-5f).ToList();
            destroys.RemoveAll(d => d.at <= Time.time + 1e-5f);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform t) obj = t.gameObject;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                DestroyTree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Disable(mb);
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) Forget(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Forget(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Message(mb, "OnDestroy");
                behaviours.Remove(mb);
                StopRoutine(mb, null);
                CancelInvokes(mb, null);
            }
            if (c is Collider col) colliders.Remove(col);
            if (c is Camera cam) cameras.Remove(cam);
            foreach (Timed e in timed) if (ReferenceEquals(e.owner, c)) e.cancelled = true;
            c.destroyed = true;
        }

        internal static List<T> FindAll<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (Component c in go.components) if (c is T tc && !c.destroyed) list.Add(tc);
            }
            return list;
        }
        #endregion

        #region scenes
        internal static void RequestScene(int index)
        {
            if (!scenes.ContainsKey(index)) throw new ArgumentException("Scene with build index " + index + " is not registered");
            pendingScene = index;
        }

        static void ApplySceneLoad()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            destroys.Clear();
            Physics.Clear();
            ActiveScene = index;
            int first = objects.Count;
            building = true;
            try { scenes[index](); }
            finally { building = false; }
            foreach (GameObject go in objects.Skip(first).ToList())
                if (!go.destroyed && go.activeInHierarchy) WakeObject(go);
        }
        #endregion

        #region invokes, animation events and coroutines
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            timed.Add(new Timed { owner = owner, method = method, at = Time.time + time, repeat = repeat });

        /// <summary>Runs an action after a delay unless its owner is destroyed or it is cancelled.</summary>
        internal static object After(Object owner, float delay, Action action)
        {
            var e = new Timed { owner = owner, action = action, at = Time.time + delay, repeat = -1 };
            timed.Add(e);
            return e;
        }

        internal static void Cancel(object handle) { if (handle is Timed e) e.cancelled = true; }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (Timed e in timed)
                if (ReferenceEquals(e.owner, owner) && e.method != null && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            timed.Any(e => !e.cancelled && ReferenceEquals(e.owner, owner) && e.method == method);

        static void RunTimed()
        {
            while (true)
            {
                Timed next = timed.Where(e => !e.cancelled && e.at <= Time.time + 1e-5f).OrderBy(e => e.at).FirstOrDefault();
                if (next == null) break;
                if (next.repeat > 0) next.at += next.repeat; else next.cancelled = true;
                if (next.owner == null) { next.cancelled = true; continue; }
                if (next.action != null) next.action();
                else if (!Message((MonoBehaviour)next.owner, next.method)) Debug.LogError("Trying to Invoke method: " + next.owner.GetType().Name + "." + next.method + " couldn't be called.");
            }
            timed.RemoveAll(e => e.cancelled);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, top = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutine(MonoBehaviour owner, Coroutine c)
        {
            foreach (Coroutine r in routines)
                if (ReferenceEquals(r.owner, owner) && (c == null || ReferenceEquals(r, c)))
                    r.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool moved;
                try { moved = c.top.MoveNext(); }
                catch (Exception ex) { c.done = true; Report(ex); return; }
                if (c.done) return;
                if (!moved)
                {
                    if (c.stack.Count == 0) { c.done = true; return; }
                    c.top = c.stack.Pop();
                    continue;
                }
                object y = c.top.Current;
                if (y is IEnumerator nested) { c.stack.Push(c.top); c.top = nested; continue; }
                c.waitingFor = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void RunRoutines(Type kind)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                object w = c.waitingFor;
                bool ready = kind == null
                    ? (w == null || (w is WaitForSeconds && Time.time + 1e-5f >= c.resumeAt) || (w is Coroutine inner && inner.done))
                    : w != null && w.GetType() == kind;
                if (ready) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }
        #endregion
    }

    /// <summary>
    /// This Time has no timeScale, so time cannot be slowed or paused, unlike Unity.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        internal static void Reset() { time = 0; deltaTime = 1f / 60f; }
    }

    /// <summary>Mouse button 0 and position, fed by the host (a touch acts as the mouse).</summary>
    public static class Input
    {
        static bool held, heldBefore, down, up;
        static Vector3 fedPosition;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 exists here; any other button always reads false, unlike Unity, which
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Feed(Vector3 position, bool pressed) { fedPosition = position; held = pressed; }
        internal static void BeginFrame()
        {
            mousePosition = fedPosition;
            down = held && !heldBefore;
            up = !held && heldBefore;
            heldBefore = held;
        }
        internal static void EndFrame() { down = false; up = false; }
        internal static void Reset() { held = heldBefore = down = up = false; fedPosition = Vector3.zero; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 750 x 1334 here, while Unity reports the real display or window
        /// size.
        /// </summary>
        public static int width { get; } = 750;
        public static int height { get; } = 1334;
    }

    /// <summary>
    /// There is no ReachableViaCarrierDataNetwork here, unlike Unity's enum.
    /// </summary>
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Stand-in: online unless a test says otherwise.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>No browser or store here: the address is logged and kept.</summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>
    /// Key-value store kept in the file that the environment variable PLAYERPREFS_PATH names
    /// (default ./PlayerPrefs.txt): read at first use, written on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != "" ? p : "PlayerPrefs.txt";

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(Path))
                    foreach (string line in File.ReadAllLines(Path))
                    {
                        string[] f = line.Split('\t');
                        if (f.Length < 3) continue;
                        string v = Uri.UnescapeDataString(f[2]);
                        values[Uri.UnescapeDataString(f[0])] = f[1] == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }

        /// <summary>
        /// Only int and string entries exist here; Unity's PlayerPrefs also has float values,
        /// HasKey and DeleteKey.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        /// <summary>Drops what is in memory and reads the file again, as a new start of the app does.</summary>
        public static void Reload() => values = null;

        public static void Save()
        {
            var lines = Values.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv =>
                Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "int" : "string") + "\t" +
                Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(Path, lines);
        }

        /// <summary>Every key and value, for the host's prefs command.</summary>
        public static IEnumerable<KeyValuePair<string, object>> All => Values.OrderBy(kv => kv.Key, StringComparer.Ordinal);
    }

    public static class RenderSettings
    {
        /// <summary>
        /// Only the skybox is kept here, while Unity's RenderSettings has many more settings.
        /// </summary>
        public static Material skybox { get; set; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Only buildIndex is set here; Unity's Scene also reports name, path and loaded state.
        /// </summary>
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>At the end of the frame the current scene's objects are destroyed and the builder registered for the index runs.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.ActiveScene };
    }
}
