// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour and
// MonoBehaviour, with the engine's message order, SendMessage and destroyed-equals-null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int s_nextId;
        readonly int m_id = ++s_nextId;
        internal bool destroyed;
        string m_name = string.Empty;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineHost.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyScene);
        }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = EngineHost.Clone(original);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.ComponentsOf(type)).Cast<Object>().ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool m_activeSelf = true;
        internal Scene scene_;

        /// <summary>
        /// Any string can be set as a tag in this stub, while Unity throws when a tag is set that
        /// is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return scene_; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene_ = SceneManager.CreationScene;
            transform = new Transform();
            AttachComponent(transform);
            EngineHost.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            List<GameObject> before = Subtree().Where(g => g.activeInHierarchy).ToList();
            m_activeSelf = value;
            if (value)
            {
                foreach (GameObject g in Subtree()) if (g.activeInHierarchy) g.OnBecameActive();
            }
            else
            {
                foreach (GameObject g in before) g.OnBecameInactive();
            }
        }

        [Obsolete] public void SetActiveRecursively(bool state)
        {
            foreach (GameObject g in Subtree().ToList()) g.SetActive(state);
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform c in transform.children.ToList())
                foreach (GameObject g in c.gameObject.Subtree()) yield return g;
        }

        internal void OnBecameActive()
        {
            foreach (Component c in components.ToList()) if (c.gameObject == this) EngineHost.Activate(c);
        }

        internal void OnBecameInactive()
        {
            foreach (Component c in components.ToList()) EngineHost.Deactivate(c);
        }

        internal void SetActiveQuiet(bool value) { m_activeSelf = value; }

        internal void MoveToScene(Scene s) { foreach (GameObject g in Subtree()) g.scene_ = s; }

        void AttachComponent(Component c)
        {
            c.gameObject_ = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        internal IEnumerable<Component> ComponentsOf(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed); }

        public Component GetComponent(Type type) { return ComponentsOf(type).FirstOrDefault(); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public Component[] GetComponents(Type type) { return ComponentsOf(type).ToArray(); }
        public T[] GetComponents<T>() { return ComponentsOf(typeof(T)).Cast<T>().ToArray(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.ComponentsOf(type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToList())
            {
                if (!(c is MonoBehaviour) || c.destroyed || !activeInHierarchy) continue;
                MethodInfo m = EngineHost.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                EngineHost.Invoke((MonoBehaviour)c, m, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in EngineHost.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineHost.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.Objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;
        public GameObject gameObject { get { return gameObject_; } }
        public Transform transform { get { return gameObject_ == null ? null : gameObject_.transform; } }
        public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
        public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }
        public AudioSource audio { get { return gameObject_.audio; } }
        public ParticleEmitter particleEmitter { get { return gameObject_.particleEmitter; } }
        public bool CompareTag(string t) { return gameObject_.tag == t; }

        public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }
        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject_.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObject_.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObject_.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject_.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject_.SendMessage(methodName, value, options); }

        /// <summary>Per-frame work of engine components (animation, sound, particles).</summary>
        internal virtual void EngineTick(float dt, float unscaledDt) { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool awoken, started, enableCalled;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (gameObject_ != null && gameObject_.activeInHierarchy)
                {
                    if (value) EngineHost.Activate(this); else EngineHost.Deactivate(this);
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && gameObject_ != null && gameObject_.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineHost.FindMessage(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineHost.StartCoroutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }
        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }
        public static void print(object message) { Debug.Log(message); }
    }
}
