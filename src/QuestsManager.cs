/*
 * Keeps a single scene-persistent quest manager that connects Google Play Games quest and event
 * callbacks to the game. Initialize subscribes four handlers to GPGManager's static events and
 * requests all events when the player is signed in; otherwise it unsubscribes them. Deactivate
 * also unsubscribes. The eventsListenerAdded flag makes both adding and removing idempotent. A
 * claimed milestone reward is turned into gold for the profile, reported to analytics and shown in
 * a localized popup. An accepted quest shows a popup, while event loading and completion only
 * print details when debug is on.
 */
using UnityEngine;
using System;
using Prime31;
using GameAnalyticsSDK;

public class QuestsManager : MonoBehaviour
{
	public static QuestsManager instance;

	bool debug;

	private bool eventsListenerAdded;

	#region init & deinit

	void Awake( )
	{
		// The first instance keeps the static reference and survives scene loads; any later copy
		// destroys its own game object.
		if ( instance == null )
		{
			instance = this;
			DontDestroyOnLoad( this.gameObject );
			// Read once here, so changing Constants.QUESTS_DEBUG later has no effect on this
			// instance.
			debug = Constants.QUESTS_DEBUG;
            eventsListenerAdded = false;
			
		}
		else if( instance != this )
		{
			Destroy( this.gameObject );
		}
	}
	#endregion

	public void Initialize(){

		if( debug ) 			print( " === QuestManager Initialized === " );

		// When signed out, the handlers are removed so no quest callbacks reach the game.
		if( !PlayGameServices.isSignedIn() ){

			RemoveEventListener();
			return;
		}

		PlayGameServices.loadAllEvents();
		AddEventListener();
	}

	public void Deactivate(){

		if( debug ) 			print( " === QuestManager Deactivated === " );

		RemoveEventListener();
		
	}
	
	// these events are fired in response to the loadEvents method and the result is a list of GPGEvent objects
	void allEventsLoadedEvent( System.Collections.Generic.List<GPGEvent> el )
	{
		var count = el.Count;
		var builder = string.Empty;
		for( var i = 0; i < count; i++ )
		{
			var evt = el[i];
			// The listing is built even when debug is off, though it is only printed when debug is
			// on.
			builder += "  |_" + evt.name + " " + evt.eventId + " " + evt.count + "\n";
		}
		if( debug ) 		print( "event: allEventsLoadedEvent " + count + "\n" + builder );
	}
	
	void HandlequestClaimedRewardsForQuestMilestoneEvent( GPGQuestMilestone obj )
	{
		// The milestone's rewardData becomes an int that is used as the gold amount for the
		// profile, the analytics event and the popup text.
		var reward = Convert.ToInt32( obj.rewardData );
		Profile.AddGold( reward);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, ItemCost.CURRENCY_TYPE.GOLD.ToString(), reward, "Quests", "Gold");

		if( debug ) 		print( "event: claimed reward: \n    |_Gold Reward: " + reward );
		Popup("STR_QUEST_COMPLETE",reward);

	}
	
	void HandlequestCompletedEvent( GPGQuest obj )
	{
		var Rewarddata = obj.currentMilestone.rewardData;
		if( debug ) 		print( "event: completed quest:\n    |_" + obj.name + " " + obj.questId  + "\n    |_Reward: " + Rewarddata);

	}

	void acceptedQuestEvent( GPGQuest obj )
	{
		if( debug ) 		print( "event: aceepted quest:\n    |_" + obj.name + " " + obj.questId);
		Popup("STR_QUEST_ACCEPT", 0);
	}

	public void Popup(string text, int value)
	{
		var pop = PopUpManager.GetInstance();
		string print = string.Empty;
		// A value of 0 means no format argument: e.g. a reward of 50 fills the localized string's
		// placeholder with 50, while the accept popup passes 0 and shows the text as is, as would
		// a 0 reward.
		if (value != 0)
		{
			print = string.Format(Localization.Get(text), value);
		}
		else
		{
			print = Localization.Get(text);
		}

		// Shows with an empty title and the text as the body.
		pop.Show(string.Empty, print);
	}

	public void AddEventListener(){
		// Without this guard a second call would subscribe every handler twice, and a claimed
		// reward would add gold twice.
		if (eventsListenerAdded){
			return;
		}
		if( debug ) 			print( "    |_Quest Manager EventListeners added === " );
		eventsListenerAdded = true;
		
		GPGManager.allEventsLoadedEvent 							+= allEventsLoadedEvent;// NEW QUEST METHOD
		GPGManager.questListLauncherAcceptedQuestEvent 				+= acceptedQuestEvent;// NEW QUEST METHOD
		GPGManager.questCompletedEvent 								+= HandlequestCompletedEvent;// NEW QUEST METHOD
		GPGManager.questClaimedRewardsForQuestMilestoneEvent 		+= HandlequestClaimedRewardsForQuestMilestoneEvent;// NEW QUEST METHOD
		
	}

	public void RemoveEventListener(){
		// Nothing is removed unless AddEventListener subscribed the handlers, which keeps the flag
		// and subscriptions in step.
		if (!eventsListenerAdded){
			return;
		}
		if( debug ) 			print( "    |_Quest Manager EventListeners removed" );
		eventsListenerAdded = false;
		
		GPGManager.allEventsLoadedEvent 							-= allEventsLoadedEvent;// NEW QUEST METHOD;
		GPGManager.questListLauncherAcceptedQuestEvent 				-= acceptedQuestEvent;// NEW QUEST METHOD;
		GPGManager.questCompletedEvent 								-= HandlequestCompletedEvent;// NEW QUEST METHOD;
		GPGManager.questClaimedRewardsForQuestMilestoneEvent 		-= HandlequestClaimedRewardsForQuestMilestoneEvent;// NEW QUEST METHOD;
		
	}



	

}
