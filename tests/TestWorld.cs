using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from an empty world and builds its objects as a scene would:
    /// created inactive, wired, then switched on.</summary>
    public abstract class TestWorld
    {
        protected TestWorld()
        {
            EngineHost.Reset();
            Melmera.DebugU.enabled = false;
            GameAnalyticsSDK.GameAnalytics.Events.Clear();
            EasyAnalytics.Instance.Events.Clear();
            Time.timeScale = 1f;
        }

        /// <summary>An inactive root, or an active child of parent.</summary>
        protected static GameObject Obj(string name, string tag = null, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            if (tag != null) go.tag = tag;
            if (parent != null) go.transform.SetParent(parent.transform, false);
            else go.SetActive(false);
            return go;
        }

        protected static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (setup != null) setup(c);
            return c;
        }

        protected static void On(params GameObject[] roots) { foreach (GameObject g in roots) g.SetActive(true); }

        protected static bool Logged(string level, string text) { return EngineHost.Log.Any(l => l.StartsWith(level) && l.Contains(text)); }
    }

    /// <summary>A target as the host's enemies are: it records the hits its scripts receive.</summary>
    public class HitRecorder : MonoBehaviour
    {
        public readonly System.Collections.Generic.List<DamageInfo> hits = new System.Collections.Generic.List<DamageInfo>();
        public readonly System.Collections.Generic.List<object> messages = new System.Collections.Generic.List<object>();
        void Hit(object damage) { if (damage is DamageInfo) hits.Add((DamageInfo)damage); messages.Add(damage); }
        void ApplyDamage(DamageInfo damage) { hits.Add(damage); }
    }
}
