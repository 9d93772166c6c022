// Stand-in for the engine's player loop (not engine API; the console player drives it): the object
// registry, script lifecycle (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable,
// OnDestroy, OnLevelWasLoaded), coroutines, Invoke, destroys at the end of the frame and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
        static int buildDepth;
        static int pendingLevel = -1;
        static float fixedAccumulator;

        /// <summary>Every line the engine prints (logs, sounds, loads, URLs) goes through here.</summary>
        public static Action<string> Output = Console.WriteLine;
        public static readonly List<string> Lines = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static int LoadedLevel = -1;

        public static void Log(string line)
        {
            string text = "[" + Time.time.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "] " + line;
            Lines.Add(text);
            Output?.Invoke(text);
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            sceneBuilders[index] = build;
            sceneNames[index] = name;
        }

        public static int SceneCount { get { return sceneBuilders.Count; } }

        internal static int SceneIndex(string name)
        {
            foreach (var kv in sceneNames) if (kv.Value == name) return kv.Key;
            return -1;
        }

        public static string SceneName(int index) { return sceneNames.TryGetValue(index, out string n) ? n : ""; }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed && !o.IsPrefab).ToList(); }

        /// <summary>All live scene objects, for the player's look.</summary>
        public static List<GameObject> SceneObjects() { return LiveObjects().ToList(); }

        public static IEnumerable<T> AllComponents<T>() where T : class
        {
            List<T> found = new List<T>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            }
            return found;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.children.ToList())
                foreach (GameObject g in Hierarchy(c.gameObject)) yield return g;
        }

        internal static IEnumerable<Component> HierarchyComponents(GameObject root)
        {
            return Hierarchy(root).SelectMany(g => g.components.ToList());
        }

        /// <summary>Makes an object that is not in the scene until instantiated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        /// <summary>Creates an instance of a [Serializable] class without running a constructor, as the loader does.</summary>
        public static T NewSerializable<T>() { return (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T)); }

        // ---- lifecycle -------------------------------------------------------------------------

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Magic(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) break;
            }
            methodCache[(t, name)] = m;
            return m;
        }

        internal static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Magic(c.GetType(), name);
            if (m == null) return;
            try
            {
                object[] actual = m.GetParameters().Length == 0 ? null : args;
                object result = m.Invoke(c, actual);
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
        }

        internal static void Report(Exception ex)
        {
            Log("EXCEPTION " + ex.GetType().Name + ": " + ex.Message + " " + (ex.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim());
        }

        static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour) Cloner.FillSerialized(c, 0);
            try { c.EngineAwake(); } catch (Exception ex) { Report(ex); }
            if (c is MonoBehaviour) Call(c, "Awake");
            if (!c.destroyed && c.ActiveNow && c is MonoBehaviour) Call(c, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (buildDepth > 0 || c.gameObject.IsPrefab || !c.gameObject.activeInHierarchy) return;
            Wake(c);
        }

        internal static void ActivationChanged(GameObject root, List<Component> activeBefore)
        {
            if (buildDepth > 0 || root.IsPrefab) return;
            foreach (Component c in HierarchyComponents(root).ToList())
            {
                bool was = activeBefore.Contains(c);
                bool now = c.ActiveNow;
                if (!c.gameObject.activeInHierarchy && c is MonoBehaviour mbOff && was) StopCoroutines(mbOff);
                if (was == now) { if (now && !c.awoken) Wake(c); continue; }
                if (now) { if (!c.awoken) Wake(c); else if (c is MonoBehaviour) Call(c, "OnEnable"); }
                else
                {
                    if (c is MonoBehaviour mb) { StopCoroutines(mb); Call(c, "OnDisable"); }
                }
            }
            foreach (Component c in HierarchyComponents(root).ToList())
                if (!c.awoken && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (buildDepth > 0 || !b.awoken) { if (!b.awoken && b.ActiveNow && buildDepth == 0 && !b.gameObject.IsPrefab) Wake(b); return; }
            bool now = b.ActiveNow;
            if (was == now || !(b is MonoBehaviour)) return;
            Call(b, now ? "OnEnable" : "OnDisable");
        }

        public static void BeginBuild() { buildDepth++; }

        /// <summary>Ends a scene build: wakes every new active object, as a scene load does.</summary>
        public static void EndBuild()
        {
            if (--buildDepth > 0) return;
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) if (!c.awoken && !c.destroyed) Wake(c);
        }

        // ---- destroy ---------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<Component> all = HierarchyComponents(go).ToList();
                foreach (Component c in all)
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (c.ActiveNow && c.awoken) Call(c, "OnDisable");
                        StopCoroutines(mb);
                        CancelInvokes(mb);
                        if (c.awoken) Call(c, "OnDestroy");
                    }
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in Hierarchy(go).ToList())
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it and logs an
                // error.
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    if (c.ActiveNow && c.awoken) Call(c, "OnDisable");
                    StopCoroutines(mb);
                    CancelInvokes(mb);
                    if (c.awoken) Call(c, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- coroutines and invokes ------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine w in co.waiters.ToList()) { w.waitFor = null; Step(w); }
            co.waiters.Clear();
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.yieldFrame = Time.frameCount;
                co.waitFor = y;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                else if (y is Coroutine inner)
                {
                    if (inner.done) continue;
                    inner.waiters.Add(co);
                }
                else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                return;
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.waitFor is Coroutine) continue;
                if (co.owner == null || co.owner.destroyed) { Finish(co); continue; }
                if (ready(co)) { co.waitFor = null; Step(co); }
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add((mb, method, Time.time + delay));
        }

        internal static void CancelInvokes(MonoBehaviour mb)
        {
            invokes.RemoveAll(i => i.mb == (object)mb);
        }

        // ---- the frame -------------------------------------------------------------------------

        static IEnumerable<MonoBehaviour> Scripts(string magic)
        {
            return AllComponents<MonoBehaviour>().Where(m => m.ActiveNow && m.awoken && Magic(m.GetType(), magic) != null).ToList();
        }

        public static void Frame()
        {
            Time.Advance();
            fixedAccumulator += Time.deltaTime;
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                FixedStep();
            }
            // Start runs after the fixed steps here, and FixedStep passes over scripts that have
            // not started, so a new script gets no FixedUpdate until a later frame; Unity calls
            // Start before a script's first FixedUpdate in the same frame.
            foreach (MonoBehaviour m in AllComponents<MonoBehaviour>().Where(m => m.ActiveNow && m.awoken && !m.started).ToList())
            {
                if (m.started || !m.ActiveNow) continue;
                m.started = true;
                Call(m, "Start");
            }
            foreach (Component c in AllComponents<Component>().Where(c => c.ActiveNow && c.awoken && !(c is MonoBehaviour)).ToList())
            {
                try { c.EngineUpdate(); } catch (Exception ex) { Report(ex); }
            }
            foreach (MonoBehaviour m in Scripts("Update")) if (m.ActiveNow && m.started) Call(m, "Update");
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.mb == null || inv.mb.destroyed) continue;
                if (inv.mb.gameObject.activeInHierarchy) Messaging.Send(inv.mb.gameObject, inv.method, null, false, SendMessageOptions.DontRequireReceiver, inv.mb);
            }
            // WaitForEndOfFrame resumes here together with yield null, before LateUpdate; in Unity
            // it resumes only after LateUpdate and rendering, at the very end of the frame.
            ResumeCoroutines(co => co.yieldFrame < Time.frameCount &&
                (co.waitFor == null || co.waitFor is WaitForEndOfFrame || (co.waitFor is WaitForSeconds && Time.time >= co.resumeTime - 1e-5f)
                 || !(co.waitFor is YieldInstruction)));
            foreach (MonoBehaviour m in Scripts("LateUpdate")) if (m.ActiveNow && m.started) Call(m, "LateUpdate");
            foreach (var d in destroys.Where(d => d.time <= Time.time + 1e-5f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadNow(level);
            }
            Input.EndFrame();
        }

        static void FixedStep()
        {
            float saved = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            foreach (Component c in AllComponents<Component>().Where(c => c.ActiveNow && c.awoken && !(c is MonoBehaviour)).ToList())
            {
                try { c.EngineFixedUpdate(); } catch (Exception ex) { Report(ex); }
            }
            foreach (MonoBehaviour m in Scripts("FixedUpdate")) if (m.ActiveNow && m.started) Call(m, "FixedUpdate");
            try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception ex) { Report(ex); }
            ResumeCoroutines(co => co.waitFor is WaitForFixedUpdate);
            Time.deltaTime = saved;
        }

        // ---- levels ----------------------------------------------------------------------------

        internal static void RequestLoad(int index)
        {
            if (!sceneBuilders.ContainsKey(index)) { Debug.LogError("Level " + index + " couldn't be loaded"); return; }
            pendingLevel = index;
        }

        /// <summary>Unloads the scene (objects not kept) and builds level <paramref name="index"/> now.</summary>
        public static void LoadNow(int index)
        {
            Log("LoadLevel(" + index + ") " + SceneName(index));
            bool first = LoadedLevel < 0;
            foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && !o.keepOnLoad && !o.prefab).ToList())
                DestroyNow(go);
            destroys.RemoveAll(d => d.obj.destroyed);
            LoadedLevel = index;
            BeginBuild();
            try { sceneBuilders[index](); }
            finally { EndBuild(); }
            if (!first) foreach (MonoBehaviour m in Scripts("OnLevelWasLoaded")) Call(m, "OnLevelWasLoaded", index);
        }

        /// <summary>Sends OnApplicationPause(paused) to every script, as the engine does when the app goes to the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour m in Scripts("OnApplicationPause")) Call(m, "OnApplicationPause", paused);
        }

        /// <summary>Forgets every object, coroutine and timer: a fresh world (the tests use it).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            invokes.Clear();
            pendingLevel = -1;
            fixedAccumulator = 0;
            LoadedLevel = -1;
            QuitRequested = false;
            Lines.Clear();
            OpenedUrls.Clear();
            Time.ResetClock();
            Resources.Forget();
            Object.ResetIds();
            Input.Clear();
        }
    }
}
