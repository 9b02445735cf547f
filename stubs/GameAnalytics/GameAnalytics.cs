// Stand-in for GameAnalyticsSDK (an analytics service): it records the events it is sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }
    public enum GAErrorSeverity { Undefined = 0, Debug = 1, Info = 2, Warning = 3, Error = 4, Critical = 5 }
    public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

    public static class GameAnalytics
    {
        /// <summary>The events sent, one line each, in order.</summary>
        public static readonly List<string> Events = new List<string>();

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            // Keeps every call, unlike GameAnalytics, which drops undeclared currencies or item
            // types.
            Events.Add("Resource:" + flowType + ":" + currency + ":" + amount + ":" + itemType + ":" + itemId);
        }
        public static void NewErrorEvent(GAErrorSeverity severity, string message) { Events.Add("Error:" + severity + ":" + message); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) { Events.Add("Progression:" + status + ":" + progression01); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) { Events.Add("Progression:" + status + ":" + progression01 + ":" + score); }
    }
}
