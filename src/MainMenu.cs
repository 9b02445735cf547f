/*
 * Runs the main menu's start-up popups. Start waits for the end of the frame when the
 * notifications preference is off, then starts a coroutine. That coroutine waits until the popup
 * manager is clear and grants a daily gold bonus when utils.CheckForTomorrow allows it. It then
 * unlocks survival mode once the stored star total is high enough. ShareApp hands sharing to
 * ShareManager.instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

public class MainMenu : MonoBehaviour {

    // Use this for initialization
    IEnumerator Start () {

		// "NOTIFICATIONS_ON" defaults to 1, and any other stored value delays starting the popup
		// coroutine to the end of the current frame.
		if(PlayerPrefs.GetInt("NOTIFICATIONS_ON",1) != 1){
			yield return new WaitForEndOfFrame();
		}
        StartCoroutine(ShowDailyReward());
		yield return null;
	}



    IEnumerator ShowDailyReward()
    {
        yield return new WaitForSeconds(.25f);

        //Show Daily reward
        PopUpManager pop = PopUpManager.GetInstance();
        // Polls once per frame until no popup is on screen, so the daily bonus never opens over
        // another popup.
        while (pop.inScreen)
        {
            yield return null;
        }

        if (utils.CheckForTomorrow())
        {
            // The same local is shown, added and logged, e.g. 100 gold appears in the message, is
            // added to the profile and is reported as a source event of 100.
            int gold = 100;
            PopUpManager.GetInstance().ShowChallengeMessage(Localization.Get("STR_DAILY_BONUS"), Localization.Get("STR_DAILY_BONUS_MESSAGE"), PopUpManager.PopUpButtons.Done, null, string.Empty,gold);
            Profile.AddGold(gold);
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, ItemCost.CURRENCY_TYPE.GOLD.ToString(), gold, "DailyBonus", "Gold");
        }


        // The flag is only set to 1 below, so the unlock popup appears at most once; it waits
        // again because the daily bonus popup may have just opened.
        if (PlayerPrefs.GetInt("UnlockedSurvival", 0) == 0)
        {
            yield return new WaitForSeconds(.25f);
            while (pop.inScreen)
            {
                yield return null;
            }

            if(PlayerPrefs.GetInt("totalStars") >= Constants.SurvivalReqStars)
            {
                PlayerPrefs.SetInt("UnlockedSurvival", 1);
                PopUpManager.GetInstance().Show(Localization.Get("STR_UNLOCKED_SURVIVAL_TITLE"), Localization.Get("STR_UNLOCKED_SURVIVAL_TOOLTIP"), PopUpManager.PopUpButtons.Okay, new ButtonAction(TutorialController.instance.gameObject, "ShowTutorial", 29));
            }
        }


     
    }


    public void ShareApp()
    {
        ShareManager.instance.ShowShare();
    }
}
