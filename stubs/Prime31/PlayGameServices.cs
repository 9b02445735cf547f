// Stand-in for Prime31 Play Game Services (a sign-in service, not rebuilt): signed out unless the
// host signs in; the service's answers reach the game through GPGManager's events.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GPGEvent
    {
        public string eventId;
        public string name;
        public long count;
    }

    public class GPGQuestMilestone
    {
        public string rewardData;
    }

    public class GPGQuest
    {
        public string questId;
        public string name;
        public GPGQuestMilestone currentMilestone;
    }

    public static class PlayGameServices
    {
        static bool s_signedIn;
        /// <summary>The player's events that loadAllEvents reports.</summary>
        public static readonly List<GPGEvent> Events = new List<GPGEvent>();

        public static void authenticate() { s_signedIn = true; }
        public static void signOut() { s_signedIn = false; }
        public static bool isSignedIn() { return s_signedIn; }

        public static void loadAllEvents()
        {
            if (s_signedIn) GPGManager.allEventsLoaded(new List<GPGEvent>(Events));
        }
    }

    /// <summary>Raises the service's answers as events; the service (here, the host) calls the
    /// static methods that carry them.</summary>
    public static class GPGManager
    {
        public static event Action<List<GPGEvent>> allEventsLoadedEvent;
        public static event Action<GPGQuest> questListLauncherAcceptedQuestEvent;
        public static event Action<GPGQuest> questCompletedEvent;
        public static event Action<GPGQuestMilestone> questClaimedRewardsForQuestMilestoneEvent;

        public static void allEventsLoaded(List<GPGEvent> events) { if (allEventsLoadedEvent != null) allEventsLoadedEvent(events); }
        public static void questListLauncherAcceptedQuest(GPGQuest quest) { if (questListLauncherAcceptedQuestEvent != null) questListLauncherAcceptedQuestEvent(quest); }
        public static void questCompleted(GPGQuest quest) { if (questCompletedEvent != null) questCompletedEvent(quest); }
        public static void questClaimedRewardsForQuestMilestone(GPGQuestMilestone milestone) { if (questClaimedRewardsForQuestMilestoneEvent != null) questClaimedRewardsForQuestMilestoneEvent(milestone); }
    }
}
