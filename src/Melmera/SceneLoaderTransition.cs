using System;
using System.Collections;
using UnityEngine;

namespace Melmera
{
    /// <summary>
    /// The screen transition of the scene loader: forward covers the screen, backward uncovers it,
    /// each over duration seconds of real time; progress goes from 0 (clear) to 1 (covered).
    /// </summary>
    public class SceneLoaderTransition : MonoBehaviour
    {
        [SerializeField] private float m_duration = 0.5f;

        public float progress { get; private set; }

        public void PlayForward(Action onFinish)
        {
            StartCoroutine(Play(1f, onFinish));
        }

        public void PlayBackward(Action onFinish)
        {
            StartCoroutine(Play(0f, onFinish));
        }

        private IEnumerator Play(float target, Action onFinish)
        {
            float start = progress;
            for (float t = 0f; t < m_duration; t += Time.unscaledDeltaTime) {
                progress = Mathf.Lerp(start, target, t / m_duration);
                yield return null;
            }
            progress = target;
            onFinish.Fire();
        }
    }
}
