/*
 * Loads a target scene through an intermediate loader scene. A static LoadScene call stores the
 * target and transition type in static fields and additively loads the loader scene, whose
 * SceneLoader instance reads that state. Start plays the optional transition forward, unloads the
 * previous scene, unloads unused assets and loads the target additively. When the target is
 * loaded, Start activates it, plays the transition backward and finally unloads the loader scene.
 * The static m_loading flag refuses new loads until the whole sequence ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Melmera.Internal;

using Object = UnityEngine.Object;

namespace Melmera
{
    [AddComponentMenu("Melmera/Managers/Scene Loader (Singleton)")]
    [MelmeraClass(GeneralClassType.InstantiatedController)]
    public class SceneLoader : Singleton<SceneLoader>
    {
        /// <summary>
        /// The loader scene is loaded by this exact name, so a scene with this name must be in the
        /// build; LoadScene refuses to target it.
        /// </summary>
        private const string LOADERLEVEL = "SceneLoader";
        /// <summary>
        /// These statics outlive the scene change: the static LoadScene call fills them before the
        /// loader scene exists, and the instance in that scene reads them.
        /// </summary>
        private static string m_lastSceneName = default(string);
        private static string m_targetSceneName = default(string);
        private static int m_targetSceneIndex = default(int);
        private static Type m_transitionType = default(Type);
        /// <summary>
        /// Set when a load begins and cleared only in OnTransitionFinish; while true, every
        /// LoadScene call is refused.
        /// </summary>
        private static bool m_loading = default(bool);
        [SerializeField] private bool m_smoothProgress = true;
        /// <summary>
        /// Fraction of the remaining gap closed per second of unscaled time; at 4.2 and 60 frames
        /// per second, each frame closes about 7 percent.
        /// </summary>
        [SerializeField] private float m_smoothFactor = 4.2f;

        private float m_smoothedProgress;
        /// <summary>
        /// Slot 0 holds the unused-asset unload and slot 1 the target scene load; rawProgress
        /// averages the two.
        /// </summary>
        private AsyncOperation[] m_operations;
        private int m_operationsCount;
        private Scene m_scene;
        /// <summary>
        /// Chosen in Awake; when it is null, each transition step is skipped and its callback runs
        /// at once.
        /// </summary>
        private SceneLoaderTransition m_transition;
        private bool m_startTransitionEnded;

        #region static members
        #region properties
        public static string loaderSceneName { get { return LOADERLEVEL; } }
        public static bool loading { get { return m_loading; } }
        #endregion

        #region methods
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, null);
        }

        public static void LoadScene(int sceneIndex)
        {
            LoadScene(sceneIndex, null);
        }

        /// <summary>
        /// Rejects the loader scene and empty names, then delegates with index -1; only the
        /// empty-name error is logged even when DebugU is disabled.
        /// </summary>
        public static void LoadScene(string sceneName, Type transitionType)
        {
            if (sceneName == LOADERLEVEL)
            {
                if (DebugU.enabled)
                    Debug.LogError(typeof(SceneLoader).GetClassLogPrefix(EnclosingType.Brackets) + " Invalid operation, you can't load the Loader scene;");

                return;
            }

            if (!String.IsNullOrEmpty(sceneName))
            {
                LoadScene(-1, sceneName, transitionType);
            }
            else
            {
                Debug.LogError(typeof(SceneLoader).GetClassLogPrefix(EnclosingType.Brackets) + " Scene name to be loaded is null;");
            }
        }

        /// <summary>
        /// Accepts 0 to sceneCountInBuildSettings - 1; with 5 scenes in the build, index 5 is
        /// refused.
        /// </summary>
        public static void LoadScene(int sceneIndex, Type transitionType)
        {
            if (sceneIndex >= 0 && sceneIndex < SceneManager.sceneCountInBuildSettings)
            {
                LoadScene(sceneIndex, null, transitionType);
            }
            else
            {
                if (DebugU.enabled)
                    Debug.LogError(typeof(SceneLoader).GetClassLogPrefix(EnclosingType.Brackets) + " Scene index to be loaded is out of range;");
            }
        }

        /// <summary>
        /// Stores only the name or only the index. Start loads by name whenever the name is
        /// non-empty, so an index load relies on the name having been left empty by ResetTargets.
        /// </summary>
        private static void LoadScene(int sceneIndex, string levelName, Type transitionType)
        {
            if (m_loading)
            {
                if (DebugU.enabled)
                    Debug.LogWarning(typeof(SceneLoader).GetClassLogPrefix(EnclosingType.Brackets) + " There is another Loader operation running;");

                return;
            }

            if (!String.IsNullOrEmpty(levelName))
            {
                m_targetSceneName = levelName;
            }
            else
            {
                m_targetSceneIndex = sceneIndex;
            }

            m_lastSceneName = SceneManager.GetActiveScene().name;
            m_transitionType = transitionType;
            m_loading = true;
            // Additive, so the current scene stays loaded under the start transition until
            // OnStartTransitionFinish unloads it.
            SceneManager.LoadSceneAsync(LOADERLEVEL, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Overrides the target without checking m_loading and without starting a load, so it can
        /// redirect a pending load until Start issues the scene load. A new transition type only
        /// takes effect if it is set before the loader's Awake.
        /// </summary>
        public static void ForceSetTarget(int sceneIndex)
        {
            ForceSetTarget(sceneIndex, null, null);
        }

        public static void ForceSetTarget(string sceneName)
        {
            ForceSetTarget(-1, sceneName, null);
        }

        public static void ForceSetTarget(int sceneIndex, Type transitionType)
        {
            ForceSetTarget(sceneIndex, null, transitionType);
        }

        public static void ForceSetTarget(string sceneName, Type transitionType)
        {
            ForceSetTarget(-1, sceneName, transitionType);
        }

        /// <summary>
        /// An empty name selects the index and clears the name; a name leaves the stored index
        /// unchanged, and Start prefers the name.
        /// </summary>
        private static void ForceSetTarget(int sceneIndex, string sceneName, Type transitionType)
        {
            if (String.IsNullOrEmpty(sceneName))
            {
                m_targetSceneIndex = sceneIndex;
                m_targetSceneName = null;
            }
            else
            {
                m_targetSceneName = sceneName;
            }

            m_transitionType = transitionType;
        }
        #endregion
        #endregion

        #region instance members
        #region properties
        public bool smoothProgress
        {
            get { return m_smoothProgress; }
            set { m_smoothProgress = value; }
        }

        public float smoothFactor
        {
            get { return m_smoothFactor; }
            set { m_smoothFactor = value; }
        }

        /// <summary>
        /// An unset slot counts as 0, so after the asset unload finishes and before the scene load
        /// starts the value is 0.5.
        /// </summary>
        public float rawProgress
        {
            get
            {
                float progress = 0f;

                for (int i = 0; i < m_operationsCount; i++)
                {
                    if (m_operations[i] != null)
                        progress += m_operations[i].progress;
                }

                return progress / m_operationsCount;
            }
        }

        public float progress
        {
            get { return m_smoothProgress ? m_smoothedProgress : rawProgress; }
        }

        private bool hasTransition { get { return m_transition != null; } }
        #endregion

        #region events
        public event Action<float> onUpdateLoader;
        public event Action onFinishTransitionEnd;
        public event Action<Scene> onWillUnloadLastScene;
        #endregion

        #region methods
        /// <summary>
        /// Registered without DontDestroyOnLoad, so the instance goes away when the loader scene is
        /// unloaded.
        /// </summary>
        protected override void Awake()
        {
            InitSinglenton(false);

            m_operationsCount = 2;
            m_operations = new AsyncOperation[m_operationsCount];

            // Matches the exact runtime type, so a subclass of the requested type is not chosen;
            // the first match found wins.
            if (m_transitionType != null)
            {
                SceneLoaderTransition[] transitions = FindObjectsOfType<SceneLoaderTransition>();

                int len = transitions.Length;
                for (int i = 0; i < len; i++)
                {
                    if (m_transitionType == transitions[i].GetType())
                    {
                        m_transition = transitions[i];
                        break;
                    }
                }
            }

            m_scene = SceneManager.GetSceneByName(LOADERLEVEL);
        }

        /// <summary>
        /// Nothing loads until m_startTransitionEnded is set, which happens only after the previous
        /// scene has been unloaded.
        /// </summary>
        IEnumerator Start()
        {
            OnStart();

            while (!m_startTransitionEnded) yield return null;

            // LOAD SCENE PROCESS
            m_operations[0] = Resources.UnloadUnusedAssets();
            while (!m_operations[0].isDone) yield return new WaitForFixedUpdate();

            yield return new WaitForEndOfFrame();

            if (String.IsNullOrEmpty(m_targetSceneName)) // load scene by index
            {
                m_operations[1] = SceneManager.LoadSceneAsync(m_targetSceneIndex, LoadSceneMode.Additive);
            }
            else // load scene by name
            {
                m_operations[1] = SceneManager.LoadSceneAsync(m_targetSceneName, LoadSceneMode.Additive);
            }

            // Wait while loading
            while (!m_operations[1].isDone)
                yield return new WaitForFixedUpdate();
            
            // This loop ends only because UpdateLoader snaps values above 0.99 to 1; otherwise the
            // smoothed value would only approach the raw value.
            if (m_smoothProgress)
            {
                while (progress < 1f) yield return null;
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
            
            OnLoadFinish();
        }

        private void OnStart()
        {
            if (hasTransition)
            {
                m_transition.PlayForward(OnStartTransitionFinish);
            }
            else
            {
                OnStartTransitionFinish();
            }

            // Started by name because StopCoroutine with a string, as in OnLoadFinish, stops only
            // coroutines started that way.
            StartCoroutine("UpdateLoader");
        }

        /// <summary>
        /// Targets are reset once the backward transition starts, but m_loading stays true until
        /// that transition ends, so LoadScene keeps refusing in the meantime.
        /// </summary>
        private void OnLoadFinish()
        {
            // Looked up the way it was loaded: by name, or by index when no name is set.
            SceneManager.SetActiveScene(String.IsNullOrEmpty(m_targetSceneName) ? SceneManager.GetSceneByBuildIndex(m_targetSceneIndex) : SceneManager.GetSceneByName(m_targetSceneName));

            StopCoroutine("UpdateLoader");

            if (hasTransition)
            {
                m_transition.PlayBackward(OnTransitionFinish);
            }
            else
            {
                OnTransitionFinish();
            }

            ResetTargets();
        }

        /// <summary>
        /// Activates the loader scene before unloading the previous one, and fires
        /// onWillUnloadLastScene while that scene is still loaded.
        /// </summary>
        private void OnStartTransitionFinish()
        {
            Scene lastScene = SceneManager.GetSceneByName(m_lastSceneName);

            SceneManager.SetActiveScene(m_scene);
            onWillUnloadLastScene.Fire(lastScene);
            SceneManager.UnloadScene(lastScene.name);

            m_startTransitionEnded = true;
        }

        /// <summary>
        /// Fires onFinishTransitionEnd before the loader scene is unloaded; clearing m_loading here
        /// is what allows the next load.
        /// </summary>
        private void OnTransitionFinish()
        {
            onFinishTransitionEnd.Fire();
            SceneManager.UnloadScene(m_scene.name);
            m_loading = false;
            System.GC.Collect();
        }

        /// <summary>
        /// The smoothed value only moves up toward the raw value. For example, smoothed 0.5, raw 1,
        /// unscaled delta 0.016 and factor 4.2 give 0.5 + 0.5 × 0.0672 = 0.5336.
        /// </summary>
        private IEnumerator UpdateLoader()
        {
            while (true)
            {
                if (m_smoothProgress)
                {
                    if (m_smoothedProgress < rawProgress && m_smoothedProgress < 1f)
                    {
                        m_smoothedProgress += (rawProgress - m_smoothedProgress) * Time.unscaledDeltaTime * m_smoothFactor;

                        // Prevents overshoot when the unscaled delta times the factor exceeds 1,
                        // as on a long frame.
                        if (m_smoothedProgress > rawProgress)
                            m_smoothedProgress = rawProgress;

                        if (m_smoothedProgress > 0.99f)
                            m_smoothedProgress = 1f;
                    }
                }

                onUpdateLoader.Fire(progress);

                yield return null;
            }
        }

        private void ResetTargets()
        {
            m_targetSceneIndex = -1;
            m_targetSceneName = "";
        }
        #endregion
        #endregion
    }
}
