// Stand-in for the Unity engine (UnityEngine): the engine's components. Nothing is drawn or
// simulated; each keeps the state the scripts read, and time-based ones advance with the frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        float? m_aspect;
        public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }
        /// <summary>
        /// Takes the first object tagged MainCamera whether its camera is enabled or not, and gives
        /// null when that object has none; Unity returns the first enabled camera with that tag.
        /// </summary>
        public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); } }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }

    public class Material : Object
    {
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_material = new Material();
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return m_material; } set { m_material = value; } }
        /// <summary>
        /// The same instance as sharedMaterial, so a change reaches every user; Unity's material
        /// getter gives the renderer its own copy.
        /// </summary>
        public Material material { get { return m_material; } set { m_material = value; } }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x, size.y, 0)); } }
    }

    /// <summary>Moves its transform as asked; there is no collision.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// Moves the transform at once; Unity applies it in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    /// <summary>Moves its transform as asked; there is no collision.</summary>
    public class CharacterController : Collider
    {
        Vector3 m_moved;
        public Vector3 velocity { get; private set; }
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            m_moved += motion;
            return CollisionFlags.None;
        }
        public bool SimpleMove(Vector3 speed)
        {
            // No gravity is applied and grounded is always reported, unlike Unity's SimpleMove.
            Move(new Vector3(speed.x, 0, speed.z) * Time.deltaTime);
            return true;
        }
        internal override void EngineTick(float dt, float unscaledDt)
        {
            velocity = dt > 0 ? m_moved / dt : Vector3.zero;
            m_moved = Vector3.zero;
        }
    }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get; internal set; }
        public float time { get; set; }
        public bool enabled { get; set; }
    }

    /// <summary>Plays clips over time: a clip with WrapMode.Once stops after its length at its speed.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states[newName] = new AnimationState { name = newName, length = clip.length, wrapMode = wrapMode };
        }
        public AnimationState this[string name] { get { AnimationState s; return name != null && m_states.TryGetValue(name, out s) ? s : null; } }
        public bool isPlaying { get { return m_states.Values.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            foreach (AnimationState o in m_states.Values) if (o != s) o.enabled = false;
            s.enabled = true;
            return true;
        }
        /// <summary>
        /// Switches at once; Unity blends over a fade time.
        /// </summary>
        public void CrossFade(string name) { Play(name); }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Stop() { foreach (AnimationState s in m_states.Values) s.enabled = false; }

        internal override void EngineTick(float dt, float unscaledDt)
        {
            foreach (AnimationState s in m_states.Values.Where(s => s.enabled))
            {
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (mode == WrapMode.Once && s.time >= s.length) { s.enabled = false; s.time = 0f; }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>Plays nothing aloud; it is playing for its clip's length after Play.</summary>
    public class AudioSource : Behaviour
    {
        float m_left;
        public AudioClip clip { get; set; }
        public bool isPlaying { get { return m_left > 0f; } }
        public void Play() { m_left = clip == null ? 0f : clip.length; }
        public void Stop() { m_left = 0f; }
        public void PlayOneShot(AudioClip c) { if (c != null) m_left = Math.Max(m_left, c.length); }
        internal override void EngineTick(float dt, float unscaledDt) { if (m_left > 0f) m_left -= dt; }
    }

    /// <summary>Keeps play state, simulated time and the particles emitted; nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public int particleCount { get; private set; }
        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored, so no child system starts, unlike Unity.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
        /// <summary>
        /// The count only grows until Clear; in Unity particles die over their lifetime.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
        internal override void EngineTick(float dt, float unscaledDt) { if (isPlaying) time += dt; }
    }

    /// <summary>The engine's legacy particle emitter: counts what it emits.</summary>
    public class ParticleEmitter : Component
    {
        public int particleCount { get; private set; }
        public void Emit() { particleCount++; }
        public void ClearParticles() { particleCount = 0; }
    }
    public class ParticleAnimator : Component { }

    public class LightmapData { public Texture2D lightmapColor { get; set; } }
    public static class LightmapSettings { public static LightmapData[] lightmaps { get; set; } = new LightmapData[0]; }

    /// <summary>Draws nothing: there is no editor view here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public struct AnimatorStateInfo { }
}

namespace UnityEngine.AI
{
    /// <summary>There is no navigation mesh: the agent walks straight to its destination at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public Vector3 destination { get; set; }
        /// <summary>
        /// Always accepted, even where Unity would find no path.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; hasPath = true; return true; }
        public bool hasPath { get; private set; }
        internal override void EngineTick(float dt, float unscaledDt)
        {
            if (hasPath && enabled) transform.position = Vector3.MoveTowards(transform.position, destination, speed * dt);
        }
    }
}
