// Stand-in for Unity's player loop: the frame clock, Awake/OnEnable/Start/Update/OnDisable in Unity's
// order, Invoke by name, coroutines, deferred Destroy, Instantiate's deep clone, and the entry
// points a host (the player, the tests) uses: Step, Run, PressKey, Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds the clock advances each frame.</summary>
        public const float FrameStep = 1f / 30f;
        /// <summary>Every line the game printed (logs, URLs opened, sounds, ads...), in order.</summary>
        public static readonly List<string> Printed = new List<string>();
        /// <summary>Called with each printed line; the player writes them to the console.</summary>
        public static Action<string> Output = Console.WriteLine;
        static readonly List<Func<bool>> tickers = new List<Func<bool>>();
        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }

        class Invocation { public MonoBehaviour target; public string method; public float at; public float repeat; }
        class Routine { public MonoBehaviour owner; public Coroutine handle; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public float wakeAt; public bool endOfFrame; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(Task task, Action then)> pending = new List<(Task, Action)>();
        static readonly object pendingLock = new object();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Forgets every object, timer and setting: a fresh engine, as when the player starts.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); invocations.Clear(); routines.Clear(); toDestroy.Clear();
            lock (pendingLock) pending.Clear();
            Printed.Clear();
            tickers.Clear();
            QuitRequested = false;
            FrameCount = 0;
            Time.time = 0; Time.deltaTime = 0;
            Input.Reset();
            PlayerPrefs.Reload();
            Resources.ClearPrefabs();
            Screen.width = 1080; Screen.height = 1920; Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = false;
            Facebook.Unity.FB.Reset();
            UnityEngine.Purchasing.BillingStandIn.paid = false;
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            FrameCount++;
            Time.deltaTime = FrameStep;
            Time.time += FrameStep;
            Input.NextFrame();
            RunPending();
            RunInvokes();
            // Only what was active when the pass began updates: a behaviour switched on during it starts next frame.
            foreach (MonoBehaviour mb in behaviours.Where(b => !b.destroyed && b.isActiveAndEnabled).ToArray())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled) continue;
                // Start runs for each behaviour just before its own first Update, so one
                // behaviour's Update can come before another's Start in the same frame. Unity runs
                // every pending Start before any Update of that frame.
                if (!mb.started) { mb.started = true; Message(mb, "Start"); }
                if (!mb.destroyed && mb.isActiveAndEnabled) Message(mb, "Update");
            }
            RunRoutines(false);
            foreach (Func<bool> tick in tickers.ToArray())
            {
                bool done = true;
                try { done = tick(); } catch (Exception e) { LogException(e); }
                if (done) tickers.Remove(tick);
            }
            RunRoutines(true);
            FlushDestroy();
        }

        /// <summary>Runs frames for the given number of seconds of the engine's clock.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 0.001f));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>Calls the ticker once a frame, after Update, until it returns true (tweens and fades hang on it).</summary>
        public static void AddTicker(Func<bool> tick) { tickers.Add(tick); }

        public static void PressKey(KeyCode key) { Input.Press(key); }

        /// <summary>Runs an action on the frame loop after the task ends (on the next frame, waiting for it there).</summary>
        public static void WhenDone(Task task, Action then) { lock (pendingLock) pending.Add((task, then)); }
        /// <summary>Runs an action on the next frame.</summary>
        public static void NextFrame(Action then) { WhenDone(Task.CompletedTask, then); }

        static void RunPending()
        {
            List<(Task task, Action then)> now;
            lock (pendingLock) { now = pending.ToList(); pending.Clear(); }
            foreach (var p in now)
            {
                // The frame blocks here for up to 60 seconds waiting on the task, then runs the
                // action whether or not the task has finished. Unity never blocks the frame: its
                // async operations finish over however many frames they take.
                try { p.task.Wait(TimeSpan.FromSeconds(60)); } catch (Exception) { }
                try { p.then(); } catch (Exception e) { LogException(e); }
            }
        }

        public static void Print(string line)
        {
            Printed.Add(line);
            Output?.Invoke(line);
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Print("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---------------------------------------------------------------- objects and lifecycle
        internal static void Register(GameObject go) { objects.Add(go); }
        /// <summary>The live objects in hierarchy order: each root, then its children in sibling order.</summary>
        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed && o.transform.parentTransform == null).SelectMany(Subtree).ToList();
        }

        internal static bool InPrefab(GameObject go)
        {
            Transform t = go.transform;
            while (t.parentTransform != null) t = t.parentTransform;
            return t.gameObject.isPrefab;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                foreach (GameObject go in Subtree(child.gameObject)) yield return go;
        }

        /// <summary>Applies a change to activity or parenting and sends Awake/OnEnable/OnDisable as the hierarchy's activity changes.</summary>
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var before = Subtree(root).Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                    if (now)
                    {
                        if (!go.activeInHierarchy) break;
                        Wake(mb);
                    }
                    else if (mb.awakened)
                    {
                        if (mb.enabled) Message(mb, "OnDisable");
                        StopCoroutine(mb, null);
                    }
                }
            }
        }

        /// <summary>Awake once, then OnEnable if the object is still active and the component enabled.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awakened)
            {
                mb.awakened = true;
                behaviours.Add(mb);
                Message(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methodCache[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a Unity message (Awake, Start...) if the component has it; an exception is logged, as Unity does.</summary>
        internal static void Message(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try { m.Invoke(c, null); } catch (Exception e) { LogException(e); }
        }

        /// <summary>SendMessage: calls the named method with its argument converted to the parameter's type; a missing receiver is fine.</summary>
        internal static void SendMessage(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            // A method that the component lacks is skipped silently. Unity's SendMessage by
            // default logs an error when no component on the object has a receiver.
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value == null ? null : ConvertArg(value, ps[0].ParameterType) };
            try { m.Invoke(c, args); } catch (Exception e) { LogException(e); }
        }

        static object ConvertArg(object value, Type type)
        {
            if (type.IsInstanceOfType(value)) return value;
            try { return Convert.ChangeType(value, type); } catch (Exception) { return value; }
        }

        // ---------------------------------------------------------------- Invoke
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { target = target, method = method, at = Time.time + Math.Max(0, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invocations.Any(i => i.target == target && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invocations.Where(i => i.at <= Time.time + 0.0001f).OrderBy(i => i.at).ToList())
            {
                if (!invocations.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else invocations.Remove(inv);
                if (inv.target.destroyed) { invocations.Remove(inv); continue; }
                MethodInfo m = FindMethod(inv.target.GetType(), inv.method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                    continue;
                }
                try { m.Invoke(inv.target, null); } catch (Exception e) { LogException(e); }
            }
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, handle = new Coroutine { routine = routine } };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle)
        {
            routines.RemoveAll(r => r.owner == owner && (handle == null || r.handle == handle));
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r)) continue;
                if (r.owner.destroyed) { routines.Remove(r); continue; }
                if (r.endOfFrame != endOfFrame || r.wakeAt > Time.time + 0.0001f) continue;
                Advance(r);
            }
        }

        static void Advance(Routine r)
        {
            r.endOfFrame = false; r.wakeAt = 0;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); routines.Remove(r); return; }
                if (!routines.Contains(r)) return;
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) r.wakeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) r.endOfFrame = true;
                else if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                else if (y is Coroutine c) { r.stack.Push(WaitFor(c)); continue; }
                return;
            }
            routines.Remove(r);
        }

        static IEnumerator WaitFor(Coroutine c)
        {
            while (routines.Any(r => r.handle == c)) yield return null;
        }

        // ---------------------------------------------------------------- Destroy
        internal static void DestroyLater(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }

        static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (o) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.parentTransform?.children.Remove(go.transform);
                foreach (GameObject g in Subtree(go).ToList())
                {
                    foreach (Component c in g.components) Kill(c, g.activeInHierarchy);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentTransform = null;
            }
            else if (obj is Component c)
            {
                // A Transform passed here is marked destroyed and removed from its object's
                // components like any other component. Unity refuses to destroy a Transform and
                // logs an error instead.
                Kill(c, c.gameObject != null && c.gameObject.activeInHierarchy);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (active && mb.awakened && mb.enabled) Message(mb, "OnDisable");
                if (mb.awakened) Message(mb, "OnDestroy");
                StopCoroutine(mb, null);
                invocations.RemoveAll(i => i.target == mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- Instantiate
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                else if (pair.Key is Transform t) CopyTransform(t, (Transform)pair.Value);
            copy.name = original.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            var woken = Subtree(copy).Where(g => g.activeInHierarchy).ToList();
            foreach (GameObject g in woken)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Wake(mb);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name, true);
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cg.transform);
                cg.isPrefab = false;
            }
            copy.isPrefab = false;
            return copy;
        }

        static void CopyTransform(Transform src, Transform dst)
        {
            dst.localPosition = src.localPosition; dst.localScale = src.localScale; dst.localRotation = src.localRotation;
            if (src is RectTransform rs && dst is RectTransform rd)
            {
                rd.sizeDelta = rs.sizeDelta;
                rd.pivot = rs.pivot; rd.offsetMin = rs.offsetMin; rd.offsetMax = rs.offsetMax;
            }
        }

        static readonly Assembly engineAssembly = typeof(EngineHost).Assembly;

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields (every field of a stand-in type), remapping references into the clone.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool stand_in = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!stand_in && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Values that are neither engine objects nor arrays or generic lists of them are
            // passed through unchanged. A List<int> or an instance of a serializable class is
            // therefore shared by the original and the clone, whereas Unity's Instantiate gives
            // the clone its own copies.
            return value;
        }
    }

    public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }
}
