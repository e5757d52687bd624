// Plain stand-in for the Unity engine: the player loop, the host's part (scenes, frames, messages, coroutines, invokes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    // Host API: the start (Play) and the tests drive the game through this class.
    public static class PlayerLoop
    {
        /// <summary>Simulated length of one frame in seconds (before Time.timeScale).</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Every exception a script threw inside the loop (also logged, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>The scene's game objects (active or not, prefabs excluded), in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects { get { return objects; } }
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; }
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        class Load { public string name; public bool additive; public AsyncOperation op; }
        static readonly List<Load> loads = new List<Load>();
        static int suspend;
        static float fixedTime;
        internal static bool inFixed;

        /// <summary>Registers the builder Application.LoadLevel* runs for this scene name: it creates the scene's objects (Awake/OnEnable run after it, as on a scene load).</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            Load l = new Load { name = name, additive = additive, op = new AsyncOperation() };
            loads.Add(l);
            return l.op;
        }

        /// <summary>Runs the named scene's builder now (what a queued LoadLevel does at the next frame start).</summary>
        public static void LoadNow(string name, bool additive)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
                Application.loadedLevelName = name;
            }
            suspend++;
            try { build(); }
            catch (Exception e) { Report(e); }
            finally { suspend--; }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
        }

        /// <summary>A prefab for builders: outside the scene (never found, never run, kept across loads); Instantiate makes active copies.</summary>
        public static GameObject Prefab(string name) { return new GameObject(name, true); }

        /// <summary>One frame: scene loads, Start, FixedUpdate steps with physics, Update, invokes, coroutines, LateUpdate, OnGUI, destroys.</summary>
        public static void Frame()
        {
            while (loads.Count > 0)
            {
                Load l = loads[0]; loads.RemoveAt(0);
                LoadNow(l.name, l.additive);
                l.op.done = true;
            }
            Time.frameCount++;
            // Each frame advances unscaled time by the fixed FrameStep and scaled time by
            // FrameStep times Time.timeScale, whereas Unity measures the real time that passed
            // since the previous frame.
            Time.realtimeSinceStartup += FrameStep;
            Time.frameDelta = FrameStep * Time.timeScale;
            Time.time += Time.frameDelta;
            Input.BeginFrame();
            RunStarts();
            // Fixed steps here catch up with Time.time without any limit per frame, whereas Unity
            // caps the time one frame may add by Time.maximumDeltaTime, which bounds how many
            // FixedUpdate calls one frame can run.
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixed = true;
                foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) CallCached(b, 1);
                Physics.Step(Time.fixedDeltaTime);
                inFixed = false;
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isActiveAndEnabled) { if (!b.started) Start(b); CallCached(b, 0); }
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) CallCached(b, 2);
            GUI.BeginFrame();
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) CallCached(b, 3);
            GUI.EndFrame();
            RunDestroys();
        }

        /// <summary>Runs frames for this much simulated (unscaled) time.</summary>
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Drops every object, coroutine, invoke and pending load (no script is called), resets time, input, GUI records and physics. Registered scenes stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear(); loads.Clear();
            Exceptions.Clear(); QuitRequested = false; fixedTime = 0; suspend = 0; inFixed = false;
            Time.Reset(); Input.Reset(); GUI.Reset(); Physics.Reset(); Random.seed = 0;
            Application.loadedLevelName = ""; Application.OpenedURLs.Clear();
        }

        // Like Unity: OnApplicationQuit to every active script, then the prefs are written.
        internal static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.isActiveAndEnabled) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (c is Collider || c is Rigidbody) Physics.Register(c);
            if (b == null) return;
            behaviours.Add(b);
            if (suspend == 0 && c.gameObject.activeInHierarchy) Awaken(b);
        }
        static void Awaken(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }
        internal static void ActiveChanged(List<GameObject> sub, bool[] before)
        {
            if (suspend > 0) return;
            for (int i = 0; i < sub.Count; i++)
            {
                GameObject g = sub[i];
                bool now = g.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in g.comps.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.destroyed) continue;
                    if (now) Awaken(b);
                    else if (b.awoken)
                    {
                        if (b.enabledFlag) Call(b, "OnDisable");
                        StopCoroutines(co => co.owner == b);
                    }
                }
            }
        }
        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.started && b.isActiveAndEnabled) Start(b);
        }
        static void Start(MonoBehaviour b) { b.started = true; Call(b, "Start"); }

        internal static void QueueDestroy(Object o, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }
        static void RunDestroys()
        {
            List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time + 1e-5f);
            destroyQueue.RemoveAll(p => p.Value <= Time.time + 1e-5f);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                List<GameObject> sub = new List<GameObject>();
                go.Collect(sub);
                foreach (GameObject g in sub) foreach (Component c in g.comps.ToArray()) EndBehaviour(c as MonoBehaviour);
                go.transform.Unlink();
                foreach (GameObject g in sub)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (Component c in g.comps) Forget(c);
                }
                return;
            }
            Component comp = o as Component;
            if (comp != null)
            {
                // Destroying a Transform in this stub destroys its whole game object, whereas
                // Unity refuses and logs that destroying the transform component is not allowed.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                EndBehaviour(comp as MonoBehaviour);
                if (comp.gameObject != null) comp.gameObject.comps.Remove(comp);
                Forget(comp);
                return;
            }
            o.destroyed = true;
        }
        static void EndBehaviour(MonoBehaviour b)
        {
            if (b == null || b.destroyed || !b.awoken) return;
            if (b.enabledFlag && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
            Call(b, "OnDestroy");
        }
        static void Forget(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) // before it is marked destroyed: a destroyed object equals every other destroyed one
            {
                behaviours.Remove(b);
                invokes.RemoveAll(i => i.owner == b);
                StopCoroutines(co => co.owner == b);
            }
            c.destroyed = true;
            if (c is Collider || c is Rigidbody) Physics.Unregister(c);
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour b, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { owner = b, method = method, due = Time.time + delay, rate = rate });
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (i.due > Time.time + 1e-5f || !invokes.Contains(i)) continue;
                if (i.rate < 0) invokes.Remove(i); else i.due += Math.Max(i.rate, 1e-4f);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, false);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); invokes.Remove(i); continue; }
                Invoke(i.owner, m, null);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines) if (match(c)) c.done = true;
            coroutines.RemoveAll(match);
        }
        static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); more = false; c.stack.Clear(); }
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.wait = y;
                if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }
        static bool Ready(Coroutine c)
        {
            object w = c.wait;
            if (w is WaitForSeconds) return Time.time + 1e-5f >= c.until;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).done;
            return c.frame != Time.frameCount;
        }
        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !c.owner.destroyed && Ready(c)) Step(c);
        }

        // ---- messages ----
        static readonly Dictionary<Type, MethodInfo[]> loopMethods = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] loopNames = { "Update", "FixedUpdate", "LateUpdate", "OnGUI" };
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

        static void CallCached(MonoBehaviour b, int which)
        {
            MethodInfo[] ms;
            Type t = b.GetType();
            if (!loopMethods.TryGetValue(t, out ms))
            {
                ms = new MethodInfo[loopNames.Length];
                for (int i = 0; i < ms.Length; i++) { MethodInfo m = FindMethod(t, loopNames[i], false); ms[i] = m != null && m.GetParameters().Length == 0 ? m : null; }
                loopMethods[t] = ms;
            }
            if (ms[which] != null) Invoke(b, ms[which], null);
        }

        internal static MethodInfo[] Methods(Type t, string name)
        {
            string key = t.AssemblyQualifiedName + ":" + name;
            MethodInfo[] r;
            if (methodCache.TryGetValue(key, out r)) return r;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
                foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
            r = list.ToArray();
            methodCache[key] = r;
            return r;
        }
        internal static MethodInfo FindMethod(Type t, string name, bool withArg)
        {
            MethodInfo[] ms = Methods(t, name);
            foreach (MethodInfo m in ms) if ((m.GetParameters().Length == 1) == withArg) return m;
            return ms.Length > 0 ? ms[0] : null;
        }

        /// <summary>Calls a message on one script if it has it (argument optional); returns whether it had it.</summary>
        internal static bool Call(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo[] ms = Methods(b.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo m = null;
            foreach (MethodInfo x in ms)
            {
                ParameterInfo[] ps = x.GetParameters();
                if (ps.Length == 0 && arg == null) { m = x; break; }
                if (ps.Length == 1 && (arg == null || Fits(ps[0].ParameterType, arg))) { m = x; break; }
            }
            if (m == null) m = ms[0];
            Invoke(b, m, arg);
            return true;
        }
        static bool Fits(Type p, object arg) { return p.IsInstanceOfType(arg) || (p.IsPrimitive && arg is IConvertible); }
        static void Invoke(MonoBehaviour b, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type p = ps[0].ParameterType;
                if (arg != null && !p.IsInstanceOfType(arg) && arg is IConvertible && p.IsPrimitive) arg = Convert.ChangeType(arg, p);
                if (arg == null && p.IsValueType) arg = Activator.CreateInstance(p);
                args = new object[] { arg };
            }
            object r;
            try { r = m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return; }
            catch (ArgumentException e) { Report(e); return; }
            IEnumerator en = r as IEnumerator;
            if (en != null && !b.destroyed && b.gameObject.activeInHierarchy) StartCoroutine(b, en);
        }
        internal static bool Send(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.comps.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.destroyed && Call(b, name, arg)) any = true;
            }
            return any;
        }
        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
