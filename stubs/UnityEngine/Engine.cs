// Stand-in for the Unity engine's player loop: object lifetimes, messages by name, Invoke, coroutines,
// the simulated clock, scene loading and prefabs. Plain: what the game's scripts call, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A scene (or the kept-across-loads set) that objects belong to; prefabs have none.</summary>
    public sealed class Slot
    {
        public string name; public int index;
        public Slot(string name, int index) { this.name = name; this.index = index; }
    }

    /// <summary>The engine's part that the host drives: frames, scenes, prefabs, input and settings.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<Object> pendingDestroy = new HashSet<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour b, string m, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static int deferDepth, prefabDepth;
        static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();
        static string pendingLoad;
        static float fixedAccumulator;

        public static readonly Slot Kept = new Slot("DontDestroyOnLoad", -1);
        public static Slot Current = new Slot("", -1);
        /// <summary>Folder of the save (Application.persistentDataPath).</summary>
        public static string DataPath = System.IO.Path.GetTempPath();
        /// <summary>Folder that Resources.Load reads files from.</summary>
        public static string ResourceFolder = "Resources";
        public static bool QuitRequested;
        /// <summary>Exceptions the game's scripts threw (the engine logs them and goes on, as Unity does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action<string> Logged;

        internal static void Log(string text) { Console.WriteLine(text); Logged?.Invoke(text); }

        /// <summary>Forgets every object, scene, resource and timer, and clears the game's static state, as a new process would.</summary>
        public static void Reset(params Assembly[] gameAssemblies)
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear(); resources.Clear();
            Errors.Clear(); pendingLoad = null; fixedAccumulator = 0; deferDepth = prefabDepth = 0; QuitRequested = false;
            Current = new Slot("", -1);
            Time.Reset(); Input.Clear(); PlayerPrefs.Reload(); Physics.Reset(); WWW.Handlers.Clear();
            SceneManagement.SceneManager.ClearEvents();
            ObjectPoolExtensions.Reset(); Facebook.Unity.FB.Reset(); Prime31.Twitter.Reset(); Everyplay.Reset(); Unibiller.Reset(); GameSparks.Core.GameServer.Reset();
            Social.Active = new LocalLeaderboards(); AudioListener.volume = 1; Application.systemLanguage = SystemLanguage.English;
            foreach (var asm in gameAssemblies)
                foreach (var t in asm.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    {
                        // The first values seen are those of a fresh process (type initializers run once only).
                        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                        if (!initialStatics.TryGetValue(f, out var v)) initialStatics[f] = v = f.GetValue(null);
                        f.SetValue(null, v is Array a ? a.Clone() : v is IList l && v.GetType().IsGenericType ? Activator.CreateInstance(v.GetType(), l) : v);
                    }
        }

        // ---- building scenes and prefabs ----
        public static void RegisterScene(string name, int index, Action build) => scenes[name] = (index, build);
        public static void RegisterResource(string name, Object o) => resources[name] = o;

        /// <summary>Builds a prefab: objects made inside are outside every scene, never awake and never updated.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            prefabDepth++; deferDepth++;
            try { return build(); } finally { prefabDepth--; deferDepth--; }
        }
        internal static Slot SceneForNew() => prefabDepth > 0 ? null : Current;

        public static void LoadLevel(string name) => pendingLoad = name;
        internal static string SceneName(int index) => scenes.FirstOrDefault(s => s.Value.index == index).Key;

        /// <summary>Loads a scene now: unloads every scene object not kept, builds the new one, wakes it, raises sceneLoaded and OnLevelWasLoaded.</summary>
        public static void LoadNow(string name)
        {
            pendingLoad = null;
            if (!scenes.TryGetValue(name, out var sc)) { Debug.LogError("No scene named " + name + " is registered"); return; }
            foreach (var g in objects.Where(g => g.scene == Current && g.transform.parent == null).ToList()) DestroyNow(g);
            Current = new Slot(name, sc.index);
            deferDepth++;
            try { sc.build(); } finally { deferDepth--; }
            foreach (var g in objects.Where(g => g.scene == Current && g.transform.parent == null).ToList()) Wake(g);
            SceneManagement.SceneManager.RaiseLoaded(new SceneManagement.Scene(name, sc.index));
            foreach (var c in LiveComponents().OfType<MonoBehaviour>().ToList())
                if (c.awoken && c.gameObject.activeInHierarchy) Call(c, "OnLevelWasLoaded", sc.index);
        }

        // ---- lifetimes ----
        internal static IEnumerable<Component> LiveComponents() =>
            objects.ToList().Where(g => !g.destroyed && g.scene != null).SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b && deferDepth == 0 && c.gameObject.scene != null && c.gameObject.activeInHierarchy)
            {
                Awake(b);
                if (b.enabledValue && !b.destroyed) Call(b, "OnEnable");
            }
        }
        static void Awake(MonoBehaviour b) { if (b.awoken) return; b.awoken = true; Call(b, "Awake"); }

        static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        /// <summary>Awake and OnEnable for every active object of a new tree.</summary>
        internal static void Wake(GameObject root)
        {
            foreach (var g in Tree(root).Where(x => x.activeInHierarchy).ToList())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed || b.awoken) continue;
                    Awake(b);
                    if (b.enabledValue && !b.destroyed && g.activeInHierarchy) Call(b, "OnEnable");
                }
        }

        internal static void ActiveChanged(GameObject root, bool nowActive)
        {
            if (root.scene == null || deferDepth > 0) return;
            foreach (var g in Tree(root).Where(x => x.activeSelf).ToList())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (nowActive)
                    {
                        if (!g.activeInHierarchy) continue;
                        Awake(b);
                        if (b.enabledValue && !b.destroyed) Call(b, "OnEnable");
                    }
                    else
                    {
                        if (b.awoken && b.enabledValue) Call(b, "OnDisable");
                        StopCoroutines(b);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour c, bool on)
        {
            if (c is MonoBehaviour b && b.awoken && b.gameObject.scene != null && deferDepth == 0) Call(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void Keep(Object o)
        {
            var g = o is Component c ? c.gameObject : o as GameObject;
            if (g != null) SetScene(g.transform.root.gameObject, Kept);
        }
        internal static void SetScene(GameObject g, Slot s) { foreach (var x in Tree(g)) x.scene = s; }

        internal static void Destroy(Object o) { if (!(o is null) && !o.destroyed) pendingDestroy.Add(o); }

        /// <summary>
        /// Destroying a Transform destroys its whole game object here, while Unity refuses to
        /// destroy a Transform and logs an error asking for the game object to be destroyed
        /// instead.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.children.ToList()) DestroyNow(ch.gameObject);
                bool active = g.activeInHierarchy;
                foreach (var c in g.components.ToList()) DestroyComponent(c, active);
                g.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b && b.awoken && c.gameObject.scene != null)
            {
                if (active && b.enabledValue) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            c.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, (Vector3 pos, Quaternion rot)? at)
        {
            if (original is null) throw new ArgumentException("Instantiate was handed no object to copy.");
            var srcGo = original is Component oc ? oc.gameObject : original as GameObject;
            if (srcGo == null) return original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            deferDepth++;
            GameObject copy;
            try
            {
                copy = CloneTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component a && !(a is Transform)) CopyFields(a, (Component)pair.Value, map);
                if (at != null) { copy.transform.localPosition = at.Value.pos; copy.transform.localRotation = at.Value.rot; }
                else { copy.transform.localPosition = srcGo.transform.position; copy.transform.localRotation = srcGo.transform.rotation; }
            }
            finally { deferDepth--; }
            Wake(copy);
            return original is Component ? (Object)map[original] : copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.activeSelfValue = src.activeSelfValue;
            map[src] = g;
            var t = g.transform; var st = src.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var ch in st.children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.SetParentRaw(t);
            }
            return g;
        }

        static readonly Assembly stubs = typeof(Engine).Assembly;
        static IEnumerable<FieldInfo> Serialized(Type t, bool all)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                    if (all || t.Assembly == stubs || f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
                }
        }
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Serialized(from.GetType(), false)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (t.GetCustomAttribute<SerializableAttribute>() != null && t.Assembly != typeof(object).Assembly)
            {
                var n = Activator.CreateInstance(t, true);
                map[v] = n;
                foreach (var f in Serialized(t, false)) f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            // A value of any other reference type, such as a Dictionary or HashSet in a public or
            // SerializeField field, is handed over by reference, so the clone shares it with the
            // original; Unity does not serialize such types and leaves the clone's field at its
            // initial value.
            return v;
        }

        // ---- messages ----
        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name + args), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToList();
                m = ms.FirstOrDefault(x => x.GetParameters().Length == args) ?? ms.FirstOrDefault(x => x.GetParameters().Length <= 1);
                if (m != null) break;
            }
            return methods[(type, name + args)] = m;
        }

        /// <summary>Calls a method by name on a component (private included); an exception is logged and play goes on.</summary>
        internal static bool Call(Component c, string name, object arg = null, bool hasArg = false)
        {
            var m = Find(c.GetType(), name, arg != null || hasArg ? 1 : 0);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        // ---- Invoke and coroutines ----
        internal static void AddInvoke(MonoBehaviour b, string m, float time, float repeat) => invokes.Add((b, m, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour b, string m) => invokes.RemoveAll(i => i.b == (object)b && (m == null || i.m == m));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)b)) c.done = true;
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                var cur = e.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = cur is WaitForSeconds w ? (object)(Time.time + w.seconds) : cur;
                return;
            }
            co.done = true;
        }
        static bool Ready(object w) => w switch
        {
            float due => Time.time >= due,
            Coroutine c => c.done,
            WWW www => www.isDone,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        // ---- the frame ----
        /// <summary>Runs one frame of dt unscaled seconds: FixedUpdate and physics, Start, Update, Invoke, coroutines, then destroys and a pending scene load.</summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            fixedAccumulator += Time.deltaTime;
            // No more than 8 fixed steps run in one frame, and any backlog still above one step
            // afterwards is dropped (line below the loop). Unity instead bounds catch-up with
            // Time.maximumDeltaTime, so after a long frame the number of FixedUpdate calls can
            // differ from Unity's.
            for (int n = 0; fixedAccumulator >= Time.fixedDeltaTime && n < 8; n++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                float d = Time.deltaTime; Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Running()) Call(b, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.deltaTime = d;
            }
            if (fixedAccumulator > Time.fixedDeltaTime) fixedAccumulator = 0;
            foreach (var b in LiveComponents().OfType<MonoBehaviour>().ToList())
                if (!b.started && b.awoken && !b.destroyed && b.enabledValue && b.gameObject.activeInHierarchy && !pendingDestroy.Contains(b.gameObject))
                { b.started = true; Call(b, "Start"); }
            foreach (var b in Running()) Call(b, "Update");
            foreach (var inv in invokes.ToList())
            {
                if (inv.due > Time.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.b.destroyed) continue;
                if (inv.repeat >= 0) invokes.Add((inv.b, inv.m, inv.due + Math.Max(inv.repeat, 0.0001f), inv.repeat));
                if (!Call(inv.b, inv.m)) Debug.LogError("Invoke found no method " + inv.m + " on " + inv.b.GetType().Name);
            }
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co.waiting)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var b in Running()) Call(b, "LateUpdate");
            EndFrame();
        }

        static List<MonoBehaviour> Running() =>
            LiveComponents().OfType<MonoBehaviour>().Where(b => b.started && b.enabledValue && b.gameObject.activeInHierarchy).ToList();

        static void EndFrame()
        {
            Input.Clear();
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList(); pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingLoad != null) LoadNow(pendingLoad);
            PlayerPrefs.Flush();
        }

        /// <summary>Sends the app to the background (true) or back (false): OnApplicationPause to every live script.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in LiveComponents().OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>A UI click as NGUI's camera delivers it: OnPress(true), OnPress(false), then OnClick.</summary>
        public static void Click(GameObject g)
        {
            g.SendMessage("OnPress", true);
            g.SendMessage("OnPress", false);
            g.SendMessage("OnClick");
        }

        /// <summary>Whether a component has a message handler of that name.</summary>
        public static bool Handles(Component c, string name) => Find(c.GetType(), name, 0) != null;
        /// <summary>Writes what is pending to the save (as quitting the app does).</summary>
        public static void Flush() => PlayerPrefs.Flush();

        public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && g.scene != null).ToList();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone starts true and progress is only ever 0 or 1, so yielding on one resumes at the
        /// next coroutine pass; Unity's operation reports fractional progress while a load is still
        /// running.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress => isDone ? 1 : 0;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
