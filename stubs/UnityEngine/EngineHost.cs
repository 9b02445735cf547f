// Stand-in for the Unity engine (UnityEngine): the host's part. It runs frames in the engine's
// order (Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame), destroys what was
// destroyed, and resets the world between runs. It is no engine: nothing is rendered or simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static readonly List<IFrameWork> s_frameWork = new List<IFrameWork>();
        internal static int frame;
        internal static int phase; // 0 before updates, 1 after Update, 2 end of frame

        /// <summary>Every line that Debug printed since the last Reset, with its level.</summary>
        public static readonly List<string> Log = new List<string>();

        internal interface IFrameWork { bool Step(); }
        internal static void AddFrameWork(IFrameWork w) { s_frameWork.Add(w); }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float dt = 0.02f)
        {
            frame++;
            phase = 0;
            Time.Advance(dt);
            foreach (Behaviour b in LiveBehaviours()) if (b.awoken && !b.started) CallStart(b);
            // FixedUpdate runs exactly once per Frame here, whatever dt is, whereas Unity runs it
            // zero or more times per frame according to Time.fixedDeltaTime.
            CallAll("FixedUpdate");
            Resume(c => c.wait is WaitForFixedUpdate);
            CallAll("Update");
            phase = 1;
            Resume(c => c.Ready());
            foreach (Component c in LiveComponents()) c.EngineTick(Time.deltaTime, Time.unscaledDeltaTime);
            CallAll("LateUpdate");
            foreach (IFrameWork w in s_frameWork.ToList()) if (w.Step()) s_frameWork.Remove(w);
            phase = 2;
            Resume(c => c.wait is WaitForEndOfFrame);
            FlushDestroy();
        }

        /// <summary>Runs frames of dt seconds until the given seconds have passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Frame(dt);
        }

        /// <summary>Empties the world: objects, coroutines, scenes, resources, time, settings and logs.</summary>
        public static void Reset(bool keepPlayerPrefs = false)
        {
            foreach (GameObject g in Objects.ToList()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            Objects.Clear(); s_coroutines.Clear(); s_pendingDestroy.Clear(); s_frameWork.Clear(); Log.Clear();
            frame = 0; phase = 0;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Screen.Reset();
            Application.Reset();
            Input.deviceOrientation = DeviceOrientation.Unknown;
            Physics.Reset();
            LightmapSettings.lightmaps = new LightmapData[0];
            if (!keepPlayerPrefs) PlayerPrefs.DeleteAll();
        }

        /// <summary>Makes an asset loadable through Resources.Load under the given path.</summary>
        public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

        /// <summary>Adds a scene to the build: loading it runs build, whose new objects belong to it.</summary>
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        internal static void Register(GameObject g) { Objects.Add(g); }

        static IEnumerable<Component> LiveComponents()
        {
            return Objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            return LiveComponents().OfType<Behaviour>().Where(b => b.enabled);
        }

        static void CallAll(string message)
        {
            foreach (Behaviour b in LiveBehaviours().ToList())
            {
                if (!(b is MonoBehaviour) || !b.started || !b.isActiveAndEnabled || b.destroyed) continue;
                MethodInfo m = FindMessage(b.GetType(), message, null);
                if (m != null) Invoke((MonoBehaviour)b, m, null);
            }
        }

        static void CallStart(Behaviour b)
        {
            b.started = true;
            MethodInfo m = b is MonoBehaviour ? FindMessage(b.GetType(), "Start", null) : null;
            if (m != null) Invoke((MonoBehaviour)b, m, null);
        }

        internal static void Activate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null) return;
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
            if (!c.gameObject.activeInHierarchy || c.destroyed) s_coroutines.RemoveAll(co => co.owner == c);
        }

        static void Call(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour)) return;
            MethodInfo m = FindMessage(b.GetType(), message, null);
            if (m != null) Invoke((MonoBehaviour)b, m, null);
        }

        /// <summary>Finds the method a message reaches: public or not, on the type or a base type.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))))
                    {
                        if (found == null || ps.Length == 1) found = m;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        internal static void Invoke(MonoBehaviour target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            IEnumerator routine = result as IEnumerator;
            // Any message that returns an IEnumerator becomes a coroutine here, Awake and Update
            // included, whereas Unity runs only some messages, such as Start, as coroutines.
            if (routine != null) StartCoroutine(target, routine, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; s_coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch { c.done = true; s_coroutines.Remove(c); throw; }
            if (c.done) return;
            if (!more) { c.done = true; s_coroutines.Remove(c); return; }
            object w = c.routine.Current;
            c.startFrame = frame; c.startPhase = phase; c.wait = w;
            if (w is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)w).seconds;
            else if (w is IEnumerator) c.wait = StartCoroutine(c.owner, (IEnumerator)w, null) ?? (object)new Coroutine { done = true };
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_coroutines.ToList())
            {
                if (c.done || !s_coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { s_coroutines.Remove(c); continue; }
                // A wait starts counting the frame after it was yielded; only the end of the frame it
                // was yielded in can still come the same frame.
                if (c.startFrame == frame && !(c.wait is WaitForEndOfFrame && c.startPhase < phase)) continue;
                if (ready(c)) Step(c);
            }
        }

        internal static void QueueDestroy(Object obj, float t) { s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void FlushDestroy()
        {
            foreach (var p in s_pendingDestroy.ToList())
            {
                if (p.Value > Time.time) continue;
                s_pendingDestroy.Remove(p);
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = go.Subtree().ToList();
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToList()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in tree) { g.destroyed = true; Objects.Remove(g); }
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
            if (b != null && b.awoken) Call(b, "OnDestroy");
            c.destroyed = true;
            s_coroutines.RemoveAll(co => co.owner == c);
        }

        /// <summary>Copies an object with its children and components, as Instantiate does; references
        /// inside the copied hierarchy point at the copies.</summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component && !(pair.Value is Transform)) Remap(pair.Value, map, new HashSet<object>());
            copy.name = source.name + "(Clone)";
            if (copy.activeInHierarchy) foreach (GameObject g in copy.Subtree()) if (g.activeInHierarchy) g.OnBecameActive();
            return original is Component ? map[original] : copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name);
            map[src] = g;
            g.tag = src.tag; g.layer = src.layer;
            g.SetActiveQuiet(src.activeSelf);
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            map[src.transform] = g.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                // Every field is copied, private and non-serialized ones included, and is remapped
                // later, whereas Unity's Instantiate copies only serialized fields.
                Component k = (Component)MemberwiseCopy(c);
                k.gameObject_ = g; k.destroyed = false;
                Behaviour b = k as Behaviour;
                if (b != null) { b.awoken = false; b.started = false; b.enableCalled = false; }
                g.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in src.transform.children.ToList()) CopyTree(child.gameObject, g.transform, map);
            return g;
        }

        static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCopy(object o) { return s_memberwise.Invoke(o, null); }

        static void Remap(object target, Dictionary<Object, Object> map, HashSet<object> seen)
        {
            if (!seen.Add(target)) return;
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && t.Namespace == "UnityEngine") continue;
                    object v = f.GetValue(target);
                    object n = CopyValue(v, map, seen);
                    if (!ReferenceEquals(n, v)) f.SetValue(target, n);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, HashSet<object> seen)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (uo != null) { Object m; return map.TryGetValue(uo, out m) ? m : v; }
            Type t = v.GetType();
            if (t.IsArray && !t.GetElementType().IsPrimitive)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map, seen), i);
                return a;
            }
            if (t.IsArray) return ((Array)v).Clone();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v; IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in src) l.Add(CopyValue(e, map, seen));
                return l;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate) && t.Namespace != "System")
            {
                object k = MemberwiseCopy(v);
                Remap(k, map, seen);
                return k;
            }
            return v;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal float until;
        internal int startFrame, startPhase;
        internal bool done;

        internal bool Ready()
        {
            if (wait == null) return true;
            if (wait is WaitForSeconds) return Time.time >= until;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is CustomYieldInstruction) return !((CustomYieldInstruction)wait).keepWaiting;
            if (wait is WaitForEndOfFrame || wait is WaitForFixedUpdate) return false;
            return true;
        }
    }
}
