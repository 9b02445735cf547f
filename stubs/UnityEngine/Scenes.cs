// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes the host registers as
// builders, loaded at once or over frames, and AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, EngineHost.IFrameWork
    {
        int m_frames, m_left;
        Action m_complete;
        internal AsyncOperation(int frames, Action complete = null)
        {
            m_frames = m_left = frames; m_complete = complete;
            EngineHost.AddFrameWork(this);
        }
        public bool isDone { get; private set; }
        /// <summary>
        /// There is no allowSceneActivation in this stub, so a load always runs through to the end
        /// once it has started.
        /// </summary>
        public float progress { get { return isDone ? 1f : (m_frames - m_left) / (float)m_frames; } }

        bool EngineHost.IFrameWork.Step()
        {
            if (--m_left > 0) return false;
            if (m_complete != null) m_complete();
            isDone = true;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { int h = handle; return h != 0 && SceneManager.loaded.Any(s => s.handle == h); } }
        public bool IsValid() { return handle != 0; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_build = new List<KeyValuePair<string, Action>>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static int s_nextHandle;
        static Scene s_active, s_building, s_dontDestroy;

        internal static Scene CreationScene { get { return s_building.handle != 0 ? s_building : s_active; } }
        internal static Scene DontDestroyScene { get { return s_dontDestroy; } }

        internal static void Reset()
        {
            s_build.Clear(); loaded.Clear();
            s_dontDestroy = New("DontDestroyOnLoad", -1);
            s_active = New("Untitled", -1);
            loaded.Add(s_active);
            s_building = default(Scene);
        }

        static SceneManager() { Reset(); }

        static Scene New(string name, int index) { return new Scene { handle = ++s_nextHandle, name = name, buildIndex = index }; }

        internal static void Register(string name, Action build) { s_build.Add(new KeyValuePair<string, Action>(name, build)); }

        public static int sceneCountInBuildSettings { get { return s_build.Count; } }
        public static Scene GetActiveScene() { return s_active; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) throw new ArgumentException("SceneManager.SetActiveScene failed; invalid scene");
            if (!scene.isLoaded) return false;
            s_active = scene;
            return true;
        }
        public static Scene GetSceneByName(string name) { return loaded.FirstOrDefault(s => s.name == name); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return loaded.FirstOrDefault(s => s.buildIndex == buildIndex && buildIndex >= 0); }

        static int IndexOf(string name) { return s_build.FindIndex(p => p.Key == name); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Load(IndexOf(sceneName), mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Load(sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_build.Count) { Debug.LogError("Scene " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings"); return null; }
            // In this stub the load always finishes after two frame steps, and the whole scene is
            // built in one step. In Unity, how many frames a load takes depends on the scene.
            return new AsyncOperation(2, () => Load(sceneBuildIndex, mode));
        }

        /// <summary>
        /// The scene's builder runs inside the LoadScene call here, so its objects exist as soon as
        /// LoadScene returns. In Unity, LoadScene finishes the load in the next frame.
        /// </summary>
        static void Load(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= s_build.Count) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            if (mode == LoadSceneMode.Single) foreach (Scene s in loaded.ToList()) Unload(s);
            Scene scene = New(s_build[index].Key, index);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || loaded.Count == 1) s_active = scene;
            Scene outer = s_building;
            s_building = scene;
            try { s_build[index].Value(); }
            finally { s_building = outer; }
        }

        [Obsolete] public static bool UnloadScene(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            if (!s.IsValid()) return false;
            Unload(s);
            return true;
        }

        static void Unload(Scene s)
        {
            foreach (GameObject g in EngineHost.Objects.Where(g => g.scene_ == s && g.transform.parent == null).ToList()) EngineHost.DestroyNow(g);
            loaded.RemoveAll(x => x.handle == s.handle);
            if (s_active == s) s_active = loaded.FirstOrDefault();
        }
    }
}
