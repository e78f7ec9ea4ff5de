// Stand-in for Unity's player loop: object registry, life cycle, destroy queue, cloning, scenes, and the host API (EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void Reset(string persistentDataPath, params string[] resourceRoots) { Engine.Reset(persistentDataPath, resourceRoots); }
        public static void Step() { Engine.Step(); }
        public static bool QuitRequested { get { return Engine.s_quit; } }
        public static void RegisterScene(string name, Action build) { Engine.s_builders[name] = build; }
        public static void RegisterAsset(string resourcesPath, Object asset) { Resources.s_registered[resourcesPath] = asset; }
        public static void FailDownloads(string error) { WWW.s_error = error; }
        public static void BeginPrefabs() { Engine.s_prefabDepth++; Engine.s_deferDepth++; }
        public static void EndPrefabs() { Engine.s_prefabDepth--; Engine.EndDefer(); }
        public static IEnumerable<GameObject> AllGameObjects() { return Engine.s_objects.FindAll(g => !g.m_destroyed); }
        public static string SceneOf(GameObject go) { return Engine.SceneOf(go); }
        public static IList<string> LoadedScenes() { return Engine.s_loaded.ToArray(); }
        public static void TouchDown(float x, float y) { Input.s_touchQueue.Add(new Input.TouchEvent(0, new Vector2(x, y))); }
        public static void TouchMove(float x, float y) { Input.s_touchQueue.Add(new Input.TouchEvent(1, new Vector2(x, y))); }
        public static void TouchUp() { Input.s_touchQueue.Add(new Input.TouchEvent(2, default)); }
        public static void KeyDown(KeyCode k) { Input.s_keyQueue.Add(new KeyValuePair<KeyCode, bool>(k, true)); }
        public static void KeyUp(KeyCode k) { Input.s_keyQueue.Add(new KeyValuePair<KeyCode, bool>(k, false)); }
    }

    internal static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<GameObject> s_prefabs = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static readonly List<string> s_loaded = new List<string>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static string s_building;
        internal static int s_deferDepth, s_prefabDepth;
        internal static GameObject s_constructingOwner;
        internal static bool s_quit;
        internal static int s_frame;
        static int s_phase;
        static bool s_inStep;
        /// <summary>
        /// Game time advances exactly 1/60 s per Step in this stub, so after 90 steps Now is 1.5,
        /// whereas in Unity time follows the real frame durations.
        /// </summary>
        internal static double Now { get { return s_frame / 60.0; } }

        const int PPre = 0, PFixed = 1, PFixedCo = 2, PUpdate = 3, PUpdateCo = 4, PLate = 5, PEndCo = 6, PDestroy = 7;

        internal static void Reset(string persistentDataPath, string[] resourceRoots)
        {
            foreach (GameObject g in s_objects) KillSilently(g);
            foreach (GameObject g in s_prefabs) KillSilently(g);
            foreach (Coroutine c in s_coroutines) c.m_done = true;
            s_objects.Clear(); s_prefabs.Clear(); s_behaviours.Clear(); s_coroutines.Clear();
            s_destroyQueue.Clear(); s_deferred.Clear(); s_builders.Clear(); s_loaded.Clear();
            s_pendingLoads.Clear();
            s_building = null; s_deferDepth = 0; s_prefabDepth = 0; s_constructingOwner = null;
            s_quit = false; s_frame = 0; s_phase = PPre; s_inStep = false;
            Object.s_nextId = 0;
            // Random is reseeded with 0 on each reset, so runs repeat, whereas Unity seeds it
            // differently at each start.
            Random.InitState(0);
            Application.Reset(persistentDataPath);
            Resources.Reset(resourceRoots);
            Input.Reset();
            WWW.Reset();
            Camera.s_all.Clear();
        }

        static void KillSilently(GameObject g)
        {
            foreach (Component c in g.m_components) c.m_destroyed = true;
            g.m_destroyed = true;
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine("Exception: " + e.GetType().FullName + ": " + e.Message);
            string st = e.StackTrace;
            if (!string.IsNullOrEmpty(st)) Console.WriteLine("  " + st.Split('\n')[0].Trim());
        }

        // ---- registry and components ----

        internal static void Register(GameObject g)
        {
            g.m_prefab = s_prefabDepth > 0;
            if (g.m_prefab) { s_prefabs.Add(g); return; }
            s_objects.Add(g);
            g.m_scene = s_building ?? (s_loaded.Count > 0 ? s_loaded[0] : "");
        }

        internal static Component CreateComponent(Type t, GameObject g)
        {
            GameObject prev = s_constructingOwner;
            s_constructingOwner = g;
            try
            {
                Component c = (Component)Activator.CreateInstance(t, true);
                c.m_go = g;
                if (c is Camera cam) Camera.s_all.Add(cam);
                return c;
            }
            catch (Exception e) { Report(e); return null; }
            finally { s_constructingOwner = prev; }
        }

        internal static Component AddComponent(GameObject g, Type t)
        {
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + t + "' is not a component type");
                return null;
            }
            if (t == typeof(Transform)) return g.m_transform;
            if (t == typeof(RectTransform)) return MakeRect(g);
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (g.Find(r.m_Type0) == null) AddComponent(g, r.m_Type0);
            Component c = CreateComponent(t, g);
            if (c == null) return null;
            g.m_components.Add(c);
            if (c is MonoBehaviour mb) Attach(mb);
            return c;
        }

        static RectTransform MakeRect(GameObject g)
        {
            if (g.m_transform is RectTransform rect) return rect;
            Transform old = g.m_transform;
            RectTransform r = (RectTransform)CreateComponent(typeof(RectTransform), g);
            r.m_localPosition = old.m_localPosition; r.m_localRotation = old.m_localRotation; r.m_localScale = old.m_localScale;
            r.m_parent = old.m_parent;
            if (!(r.m_parent is null)) r.m_parent.m_children[r.m_parent.m_children.IndexOf(old)] = r;
            r.m_children = old.m_children;
            foreach (Transform ch in r.m_children) ch.m_parent = r;
            g.m_components[g.m_components.IndexOf(old)] = r;
            g.m_transform = r;
            old.m_destroyed = true;
            return r;
        }

        // ---- life cycle ----

        internal enum Cb { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy }
        static readonly string[] s_cbNames = Enum.GetNames(typeof(Cb));
        static readonly Dictionary<Type, MethodInfo[]> s_cbCache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Callbacks(Type type)
        {
            if (s_cbCache.TryGetValue(type, out MethodInfo[] ms)) return ms;
            ms = new MethodInfo[s_cbNames.Length];
            for (int i = 0; i < ms.Length; i++)
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(s_cbNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null) { if (m.ReturnType == typeof(void)) ms[i] = m; break; }
                }
            s_cbCache[type] = ms;
            return ms;
        }

        static bool Has(MonoBehaviour mb, Cb k) { return Callbacks(mb.GetType())[(int)k] != null; }

        static void Call(MonoBehaviour mb, Cb k)
        {
            MethodInfo m = Callbacks(mb.GetType())[(int)k];
            if (m == null) return;
            if (mb.m_delegates == null) mb.m_delegates = new Action[s_cbNames.Length];
            Action d = mb.m_delegates[(int)k] ?? (mb.m_delegates[(int)k] = (Action)Delegate.CreateDelegate(typeof(Action), mb, m));
            try { d(); } catch (Exception e) { Report(e); }
        }

        static void Attach(MonoBehaviour mb)
        {
            if (mb.m_go.m_prefab) return;
            s_behaviours.Add(mb);
            if (s_deferDepth > 0) { mb.m_pending = true; s_deferred.Add(mb); }
            else Refresh(mb);
        }

        internal static void EndDefer()
        {
            if (--s_deferDepth > 0) return;
            MonoBehaviour[] list = s_deferred.ToArray();
            s_deferred.Clear();
            foreach (MonoBehaviour mb in list) mb.m_pending = false;
            foreach (MonoBehaviour mb in list) Refresh(mb);
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's active flags.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_destroyed || mb.m_pending || mb.m_go == null || mb.m_go.m_prefab) return;
            bool act = mb.m_go.activeInHierarchy;
            if (act && !mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, Cb.Awake);
                if (mb.m_destroyed) return;
                act = mb.m_go.activeInHierarchy;
            }
            bool want = act && mb.enabled;
            if (want && !mb.m_live) { mb.m_live = true; Call(mb, Cb.OnEnable); }
            else if (!want && mb.m_live) { mb.m_live = false; Call(mb, Cb.OnDisable); }
            if (!act) StopAll(mb);
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.m_prefab) return;
            List<GameObject> nodes = new List<GameObject>();
            Collect(g, nodes);
            foreach (GameObject n in nodes)
                foreach (Component c in n.m_components.ToArray())
                    if (c is MonoBehaviour mb) Refresh(mb);
        }

        static void Collect(GameObject g, List<GameObject> nodes)
        {
            nodes.Add(g);
            foreach (Transform ch in g.m_transform.m_children.ToArray()) Collect(ch.m_go, nodes);
        }

        // ---- the frame ----

        internal static void Step()
        {
            if (s_inStep) throw new InvalidOperationException("EngineHost.Step is not reentrant");
            s_inStep = true;
            s_phase = PPre;
            try
            {
                Input.Latch();
                WWW.Tick();
                RunPendingLoads();
                for (int pass = 0; pass < 100; pass++)
                {
                    bool any = false;
                    foreach (MonoBehaviour mb in s_behaviours.ToArray())
                        if (mb.m_live && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; any = true; Call(mb, Cb.Start); }
                    if (!any) break;
                }
                // FixedUpdate runs exactly once per Step here, unlike Unity, which runs it zero or
                // more times per frame to keep a fixed timestep.
                s_phase = PFixed; RunCallbacks(Cb.FixedUpdate);
                s_phase = PFixedCo; Resume();
                s_phase = PUpdate; RunCallbacks(Cb.Update);
                s_phase = PUpdateCo; Resume();
                s_phase = PLate; RunCallbacks(Cb.LateUpdate);
                s_phase = PEndCo; Resume();
                s_phase = PDestroy; RunDestroys();
                s_behaviours.RemoveAll(b => b.m_destroyed);
                s_objects.RemoveAll(g => g.m_destroyed);
                s_coroutines.RemoveAll(c => c.m_done);
                Camera.s_all.RemoveAll(c => c.m_destroyed);
            }
            finally
            {
                s_frame++;
                s_phase = PPre;
                s_inStep = false;
            }
        }

        static void RunCallbacks(Cb k)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_live && mb.m_started && !mb.m_destroyed && Has(mb, k)) Call(mb, k);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.m_destroyed || mb.m_go == null || !mb.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = NewCoroutine(mb, routine);
            Advance(co);
            return co;
        }

        static Coroutine NewCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_owner = mb, m_routine = routine };
            s_coroutines.Add(co);
            (mb.m_coroutines ?? (mb.m_coroutines = new List<Coroutine>())).Add(co);
            return co;
        }

        // Runs a coroutine until it yields something that has to be waited for.
        static void Advance(Coroutine co)
        {
            co.m_running = true;
            try
            {
                while (!co.m_done)
                {
                    MonoBehaviour o = co.m_owner;
                    if (o.m_destroyed || !o.m_go.activeInHierarchy) { Stop(co); return; }
                    bool more;
                    try { more = co.m_routine.MoveNext(); }
                    catch (Exception e) { Report(e); Finish(co); return; }
                    if (!more) { Finish(co); return; }
                    object y = co.m_routine.Current;
                    co.m_wait = y; co.m_waitFrame = s_frame; co.m_waitPhase = s_phase; co.m_waitTime = Now;
                    if (y is IEnumerator nested)
                    {
                        Coroutine child = NewCoroutine(o, nested);
                        co.m_child = child;
                        co.m_wait = child;
                        child.m_waiters = new List<Coroutine> { co };
                        Advance(child);
                        if (child.m_done) continue;
                        return;
                    }
                    if (y is Coroutine other)
                    {
                        if (other.m_done) continue;
                        (other.m_waiters ?? (other.m_waiters = new List<Coroutine>())).Add(co);
                    }
                    return;
                }
            }
            finally { co.m_running = false; }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_owner.m_coroutines?.Remove(co);
            if (co.m_waiters == null) return;
            Coroutine[] ws = co.m_waiters.ToArray();
            co.m_waiters = null;
            foreach (Coroutine w in ws)
                if (!w.m_done && !w.m_running && w.m_wait == co) Advance(w);
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null) return;
            for (Coroutine c = co; c != null && !c.m_done; c = c.m_child)
            {
                c.m_done = true;
                c.m_owner.m_coroutines?.Remove(c);
            }
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            if (mb.m_coroutines == null || mb.m_coroutines.Count == 0) return;
            foreach (Coroutine c in mb.m_coroutines) c.m_done = true;
            mb.m_coroutines.Clear();
        }

        static void Resume()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && !co.m_running && Ready(co)) Advance(co);
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_wait;
            if (w is Coroutine) return false;
            bool earlier = co.m_waitFrame * 10L + co.m_waitPhase < s_frame * 10L + s_phase;
            if (w is WaitForFixedUpdate) return s_phase == PFixedCo && earlier;
            if (w is WaitForEndOfFrame) return s_phase == PEndCo && earlier;
            if (s_phase != PUpdateCo) return false;
            if (co.m_waitFrame == s_frame && co.m_waitPhase >= PUpdate) return false;
            if (w is WaitForSeconds s) return Now + 1e-5 >= co.m_waitTime + s.m_seconds;
            if (w is AsyncOperation a) return a.isDone;
            if (w is CustomYieldInstruction c)
            {
                try { return !c.keepWaiting; }
                catch (Exception e) { Report(e); Finish(co); return false; }
            }
            return true;
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o, float t)
        {
            if (ReferenceEquals(o, null)) return;
            s_destroyQueue.Add(new KeyValuePair<Object, double>(o, Now + Math.Max(0f, t)));
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<Object> due = new List<Object>();
                s_destroyQueue.RemoveAll(kv => { if (kv.Value <= Now + 1e-5) { due.Add(kv.Key); return true; } return false; });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject g) DestroyObject(g);
            else if (o is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_live) { mb.m_live = false; Call(mb, Cb.OnDisable); }
                    if (mb.m_awoken) Call(mb, Cb.OnDestroy);
                    StopAll(mb);
                }
                c.m_go?.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else o.m_destroyed = true;
        }

        static void DestroyObject(GameObject g)
        {
            List<GameObject> nodes = new List<GameObject>();
            Collect(g, nodes);
            foreach (GameObject n in nodes)
                foreach (Component c in n.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_live && !mb.m_destroyed) { mb.m_live = false; Call(mb, Cb.OnDisable); }
            foreach (GameObject n in nodes)
                foreach (Component c in n.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Call(mb, Cb.OnDestroy);
            foreach (GameObject n in nodes)
            {
                foreach (Component c in n.m_components)
                {
                    if (c is MonoBehaviour mb) StopAll(mb);
                    c.m_destroyed = true;
                }
                n.m_destroyed = true;
            }
            g.m_transform.m_parent?.m_children.Remove(g.m_transform);
        }

        // ---- hierarchy and scenes ----

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (Object.IsNull(p)) p = null;
            if (p == t.m_parent) return;
            for (Transform a = p; !(a is null); a = a.m_parent)
                if (a == t) { Debug.LogError("SetParent: '" + t.name + "' cannot become a child of its own descendant"); return; }
            string scene = SceneOf(t.m_go);
            Reparent(t, p, worldPositionStays);
            if (p is null) t.m_go.m_scene = scene;
            RefreshTree(t.m_go);
        }

        static void Reparent(Transform t, Transform p, bool worldPositionStays)
        {
            Vector3 wp = t.position, ws = t.lossyScale;
            Quaternion wr = t.rotation;
            t.m_parent?.m_children.Remove(t);
            t.m_parent = p;
            p?.m_children.Add(t);
            if (!worldPositionStays) return;
            t.position = wp;
            t.rotation = wr;
            Vector3 ps = p is null ? Vector3.one : p.lossyScale;
            t.m_localScale = new Vector3(Transform.Div(ws.x, ps.x), Transform.Div(ws.y, ps.y), Transform.Div(ws.z, ps.z));
        }

        internal static string SceneOf(GameObject g)
        {
            if (ReferenceEquals(g, null) || g.m_prefab) return "";
            Transform t = g.m_transform;
            while (!(t.m_parent is null)) t = t.m_parent;
            return t.m_go.m_scene;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.m_go;
            if (Object.IsNull(g) || g.m_prefab) return;
            if (!(g.m_transform.m_parent is null)) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            g.m_scene = DontDestroyScene;
        }

        internal static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject g in s_objects)
            {
                if (g.m_destroyed || g.m_name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                Transform t = g.m_transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_parent;
                    ok = !(t is null) && t.m_go.m_name == parts[i];
                }
                if (ok && (!rooted || t.m_parent is null)) return g;
            }
            return null;
        }

        internal static bool LoadNow(string name, LoadSceneMode mode)
        {
            if (!s_builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in s_objects.ToArray())
                    if (!g.m_destroyed && g.m_transform.m_parent is null && g.m_scene != DontDestroyScene) DestroyObject(g);
                s_loaded.Clear();
            }
            s_loaded.Add(name);
            string prev = s_building;
            s_building = name;
            s_deferDepth++;
            try { build(); }
            catch (Exception e) { Report(e); }
            finally { s_building = prev; EndDefer(); }
            return true;
        }

        internal static AsyncOperation LoadAsync(string name, LoadSceneMode mode)
        {
            if (!s_builders.ContainsKey(name)) { LoadNow(name, mode); return null; }
            AsyncOperation op = new AsyncOperation();
            s_pendingLoads.Add((name, mode, op));
            return op;
        }

        static void RunPendingLoads()
        {
            var loads = s_pendingLoads.ToArray();
            s_pendingLoads.Clear();
            foreach (var l in loads)
            {
                LoadNow(l.name, l.mode);
                // Progress jumps from 0 straight to 1 when the load runs at the start of the next
                // Step, unlike Unity, which reports intermediate progress while loading.
                l.op.m_progress = 1f;
                l.op.m_done = true;
            }
        }

        internal static bool Unload(string name)
        {
            int i = s_loaded.IndexOf(name);
            if (i < 0) return false;
            s_loaded.RemoveAt(i);
            foreach (GameObject g in s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent is null && g.m_scene == name) DestroyObject(g);
            return true;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (Object.IsNull(parent)) parent = null;
            GameObject src = original as GameObject ?? (original as Component)?.m_go;
            if (src == null)
            {
                Object copy = original.CloneAsset();
                copy.m_destroyed = false;
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObject(src, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) Serializer.CopyFields(p.Key, p.Value, map);
            root.m_name = src.m_name + "(Clone)";
            Transform st = src.m_transform, rt = root.m_transform;
            if (parent == null)
            {
                rt.m_localPosition = hasPose ? pos : st.position;
                rt.m_localRotation = hasPose ? rot : st.rotation;
            }
            else if (hasPose)
            {
                Reparent(rt, parent, false);
                rt.position = pos;
                rt.rotation = rot;
            }
            else if (worldPositionStays)
            {
                rt.m_localPosition = st.position; rt.m_localRotation = st.rotation; rt.m_localScale = st.lossyScale;
                Reparent(rt, parent, true);
            }
            else Reparent(rt, parent, false);
            foreach (KeyValuePair<Component, Component> p in pairs)
                if (p.Value is MonoBehaviour mb) Attach(mb);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.m_name, src.m_transform.GetType(), true);
            g.m_active = src.m_active;
            map[src] = g;
            map[src.m_transform] = g.m_transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.m_transform, g.m_transform));
            if (parent != null) { g.m_transform.m_parent = parent; parent.m_children.Add(g.m_transform); }
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component cc = CreateComponent(c.GetType(), g);
                if (cc == null) continue;
                g.m_components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform ch in src.m_transform.m_children) CloneObject(ch.m_go, g.m_transform, map, pairs);
            return g;
        }
    }

    // Unity's serialisation rules, as far as Instantiate needs them: which fields are copied to a clone and how.
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_engine = typeof(Object).Assembly;

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] r)) return r;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
                    if (t.Assembly != s_engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (Serializable(f.FieldType)) list.Add(f);
                }
            return s_fields[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly || t.IsGenericType || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            return (t.IsValueType && t.Assembly == s_engine) || (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static bool Element(Type e)
        {
            return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == s_engine)) return v;
            if (depth > 10) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (v is IList list)
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in list) r.Add(Copy(e, map, depth + 1));
                return r;
            }
            object c = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
            return c;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_started, m_live, m_pending;
        [NonSerialized] internal List<Coroutine> m_coroutines;
        [NonSerialized] internal Action[] m_delegates;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName)
        {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return StartCoroutine(m.Invoke(this, null) as IEnumerator);
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(Coroutine routine) { Engine.Stop(routine); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_wait;
        internal int m_waitFrame, m_waitPhase;
        internal double m_waitTime;
        internal bool m_done, m_running;
        internal Coroutine m_child;
        internal List<Coroutine> m_waiters;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_progress; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at once, inside this call, unlike Unity, where LoadScene takes effect
        /// in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.LoadNow(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadNow(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.LoadAsync(sceneName, mode); }
        public static bool UnloadScene(string sceneName) { return Engine.Unload(sceneName); }
    }
}
