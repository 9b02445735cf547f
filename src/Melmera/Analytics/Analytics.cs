/*
 * Wraps Unity Analytics to send a one-time install event and forward custom events. Initialize
 * runs the startup check once per process; repeated calls return early and only warn when
 * DebugU.enabled is set. The startup check keeps a PlayerPrefs integer as a persisted marker, so
 * the install event is sent only while that value reads 0. When DebugU.enabled is set, events are
 * logged and not sent.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;

namespace Melmera.Analytics
{
	public static class Analytics
	{
        /// <summary>
        /// Set once by Initialize and never reset, so StartupEvent runs at most once per process.
        /// </summary>
        private static bool m_initialized;
        
        /// <summary>
        /// Инициализация Аналитики, должен быть вызван при старте программы
        /// </summary>
        public static void Initialize()
        {
            if (Analytics.m_initialized)
            {
                if (DebugU.enabled)      Debug.LogWarning("Analytics is already initialized;");
                return;
            }

            Analytics.m_initialized = true;
            Analytics.StartupEvent();
        }

        /// <summary>
        /// Данные при первом запуске пользовательской программы
        /// </summary>
        private static void StartupEvent()
        {
            const string key = "newInstalation";
            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install reads 0 here.
            int alreadySend = PlayerPrefs.GetInt(key);
            if (alreadySend == 0)
            {
                // The marker is written before sending, so later launches skip this block.
                PlayerPrefs.SetInt(key, 1);
                SendCustomEvent(key, new Dictionary<string, object>()
                {
                    { "platform",  Application.platform }, 
                    { "bundleID",  Application.identifier },
                    { "marketPlace",  Melmera.Native.AndroidNative.GetInstallerPackageName() },
                });
            }
        }

        /// <summary>
        /// Отправка пользовательского эвента
        /// </summary>
        /// <param name="name">Название события</param>
        public static void SendCustomEvent(string name)
        {
            // A null dictionary selects the parameterless CustomEvent overload below.
            Analytics.SendCustomEvent(name, null);
        }

        /// <summary>
        /// Отправка пользовательского эвента
        /// </summary>
        /// <param name="name">Название события</param>
        /// <param name="parameters">Параметры</param>
        public static void SendCustomEvent(string name, Dictionary<string, object> parameters)
        {
            // Because of the else-if, enabling debug logs the event and skips delivery to Unity
            // Analytics.
            if (DebugU.enabled)
                Debug.LogWarning(string.Format("AnalyticsController: SendEvent({0}: {1})", name, parameters.ToStringFull(false)));

            else if (parameters == null)    UnityEngine.Analytics.Analytics.CustomEvent(name);
            else                            UnityEngine.Analytics.Analytics.CustomEvent(name, parameters);
        }
	}
}
