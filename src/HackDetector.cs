/*
 * Subscribes in Awake to the field cheat detector's event and logs an info-level GameAnalytics
 * error event whenever it fires.
 */
using UnityEngine;
using OPS.AntiCheat.Detector;

public class HackDetector : MonoBehaviour
{
    void Awake()
    {
        FieldCheatDetector.OnFieldCheatDetected += OnFieldCheatDetected;
    }

    private void OnFieldCheatDetected()
    {
        GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Info,"Player trying to cheat field");
    }

}
