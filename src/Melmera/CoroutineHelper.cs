using System.Collections;
using UnityEngine;

namespace Melmera
{
    /// <summary>
    /// Runs coroutines for code that is no MonoBehaviour, each on an object of its own that is
    /// destroyed when the routine ends.
    /// </summary>
    public static class CoroutineHelper
    {
        private sealed class Runner : MonoBehaviour
        {
            public IEnumerator Run(IEnumerator routine)
            {
                yield return StartCoroutine(routine);
                Destroy(gameObject);
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine, string name, bool dontDestroy)
        {
            GameObject go = new GameObject("_Coroutine_" + name);
            if (dontDestroy) Object.DontDestroyOnLoad(go);

            Runner runner = go.AddComponent<Runner>();
            return runner.StartCoroutine(runner.Run(routine));
        }
    }
}
