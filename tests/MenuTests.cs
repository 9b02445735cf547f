/*
 * Drives menu, pop-up, quest, store, sharing, analytics, networking and loot code through a
 * simulated engine host and checks what players would see, what is saved to PlayerPrefs and which
 * analytics events are recorded. Each test builds its own objects from the shared world helpers,
 * activates them, then advances time with EngineHost.Frame or EngineHost.Run before asserting.
 * MakePopUps builds the pop-up window and the tutorial panel that most menu flows write into, so
 * it must run before any code that shows a pop-up or a tutorial. Several tests read global state
 * (Profile.gold, PlayerPrefs, the recorded event lists) and expect it to start empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Counts OnEnable calls so a test can see how many times another component turns its object
    /// off and on again.
    /// </summary>
    public class EnableCounter : MonoBehaviour
    {
        public int enables;
        void OnEnable() { enables++; }
    }

    public class MenuTests : TestWorld
    {
        PopUpManager popups;
        PopUp popUp;

        /// <summary>
        /// Builds a PopUpManager whose PopUp has a title and a description label, plus a
        /// TutorialController with a panel and a text label, and keeps the manager and window in
        /// fields so assertions can read the label texts later.
        /// </summary>
        void MakePopUps()
        {
            GameObject root = Obj("PopUps");
            GameObject window = Obj("PopUp", null, root);
            popUp = Add<PopUp>(window, p => { p.titleLabel = Add<UILabel>(Obj("title", null, window)); p.descriptionLabel = Add<UILabel>(Obj("text", null, window)); });
            popups = Add<PopUpManager>(root, m => m.popUp = popUp);
            GameObject tutorial = Obj("Tutorial");
            Add<TutorialController>(tutorial, t => { t.tutorialPanel = Obj("panel", null, tutorial); t.tutorialLabel = Add<UILabel>(Obj("text", null, tutorial)); });
            On(root, tutorial);
        }

        [Fact]
        public void Job_MainMenuGivesTheDailyBonusThenUnlocksSurvival()
        {
            // A last-visit date of yesterday and exactly the required star count are the two
            // inputs that make the main menu grant the daily bonus and then unlock survival.
            PlayerPrefs.SetString(Melmera.TimeU.PP_LASTDATE_KEY, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            PlayerPrefs.SetInt("totalStars", Constants.SurvivalReqStars);
            MakePopUps();
            GameObject menu = Obj("MainMenu");
            Add<MainMenu>(menu);
            On(menu);
            EngineHost.Run(0.3f);

            // After 0.3 s the bonus pop-up must already be showing, with 100 gold credited and the
            // matching resource event recorded.
            Assert.True(popups.inScreen);
            Assert.Equal("Daily bonus", popUp.titleLabel.text);
            Assert.Equal(100, Profile.gold);
            Assert.Contains("Resource:Source:GOLD:100:DailyBonus:Gold", GameAnalyticsSDK.GameAnalytics.Events);
            // A further second passes with the bonus pop-up still open, and survival must stay
            // locked, so the unlock waits for the bonus to be dismissed rather than for time.
            EngineHost.Run(1f);
            Assert.Equal(0, PlayerPrefs.GetInt("UnlockedSurvival"));

            // Dismissing the bonus lets the unlock pop-up appear; selecting it closes the manager
            // and leaves the survival tutorial text in the tutorial label.
            popUp.OnDismiss();
            EngineHost.Run(0.3f);
            Assert.Equal("Survival unlocked", popUp.titleLabel.text);
            Assert.Equal(1, PlayerPrefs.GetInt("UnlockedSurvival"));
            popUp.OnSelect();
            Assert.False(popups.inScreen);
            Assert.Equal("Survival: fight wave after wave", TutorialController.instance.tutorialLabel.text);
        }

        [Fact]
        public void NoBonusTwiceADayAndNoUnlockBelowTheStars()
        {
            // With today's date stored, no bonus is due, and totalStars is never set, so it reads
            // as 0 and is below the survival requirement.
            PlayerPrefs.SetString(Melmera.TimeU.PP_LASTDATE_KEY, DateTime.Today.ToString("yyyy-MM-dd"));
            MakePopUps();
            GameObject menu = Obj("MainMenu");
            Add<MainMenu>(menu);
            On(menu);
            EngineHost.Run(1f);
            Assert.False(popups.inScreen);
            Assert.Equal(0, Profile.gold);
            Assert.Equal(0, PlayerPrefs.GetInt("UnlockedSurvival"));
        }

        [Fact]
        public void Job_PopUpShowsAndRunsItsAction()
        {
            MakePopUps();
            // One frame lets the manager and tutorial controller start, so
            // TutorialController.instance is set before the ButtonAction is built from it.
            EngineHost.Frame();
            popups.Show("Title", "Text", PopUpManager.PopUpButtons.Okay, new ButtonAction(TutorialController.instance.gameObject, "ShowTutorial", 1));
            Assert.True(popups.inScreen && popUp.gameObject.activeSelf);
            Assert.Equal("Text", popUp.descriptionLabel.text);
            // Selecting with the sound-click variant both hides the window and runs the action,
            // which stores 1 under TUTORIAL_1.
            popUp.OnSelectSoundClick();
            Assert.False(popups.inScreen || popUp.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_1"));

            // A second Show is replaced at once by a challenge message; its description gets " +5"
            // appended from the bonus argument, and selecting it must not run the replaced
            // pop-up's action, so TUTORIAL_2 stays 0.
            popups.Show("Sell", "Sure?", PopUpManager.PopUpButtons.Okay, new ButtonAction(TutorialController.instance.gameObject, "ShowTutorial", 2));
            popups.ShowChallengeMessage("Bonus", "You won", PopUpManager.PopUpButtons.Done, null, string.Empty, 5);
            Assert.Equal("You won +5", popUp.descriptionLabel.text);
            popUp.OnSelect();
            Assert.False(popups.inScreen);
            Assert.Equal(0, PlayerPrefs.GetInt("TUTORIAL_2"));
        }

        [Fact]
        public void Job_QuestsRewardClaimsWhileSignedIn()
        {
            MakePopUps();
            GameObject go = Obj("Quests");
            QuestsManager quests = Add<QuestsManager>(go);
            GameObject copy = Obj("Quests2");
            Add<QuestsManager>(copy);
            On(go, copy);
            // After one frame the first QuestsManager owns the static instance and the duplicate
            // has been destroyed; the == null check relies on Unity's overloaded equality for
            // destroyed objects.
            EngineHost.Frame();
            Assert.Same(quests, QuestsManager.instance);
            Assert.True(copy == null);

            // While signed out, Initialize must not hook up the milestone callback, so the 50-gold
            // reward is ignored.
            PlayGameServices.signOut();
            quests.Initialize();
            GPGManager.questClaimedRewardsForQuestMilestone(new GPGQuestMilestone { rewardData = "50" });
            Assert.Equal(0, Profile.gold);

            PlayGameServices.authenticate();
            // Initialize runs twice while signed in, and the single claim must still add 50 gold
            // only once, so repeated initialisation must not register the reward handler twice.
            quests.Initialize();
            quests.Initialize();
            GPGManager.questClaimedRewardsForQuestMilestone(new GPGQuestMilestone { rewardData = "50" });
            Assert.Equal(50, Profile.gold);
            Assert.Equal("Quest complete! You won 50 gold", popUp.descriptionLabel.text);
            Assert.Contains("Resource:Source:GOLD:50:Quests:Gold", GameAnalyticsSDK.GameAnalytics.Events);
            popUp.OnDismiss();
            // Accepting a quest from the launcher replaces the description with an acceptance
            // message.
            GPGManager.questListLauncherAcceptedQuest(new GPGQuest { name = "q" });
            Assert.Equal("Quest accepted", popUp.descriptionLabel.text);

            // Signing out and re-initialising must stop rewards again: gold stays at 50.
            PlayGameServices.signOut();
            quests.Initialize();
            GPGManager.questClaimedRewardsForQuestMilestone(new GPGQuestMilestone { rewardData = "50" });
            Assert.Equal(50, Profile.gold);
        }

        [Fact]
        public void Job_StarterPackHidesOnceBought()
        {
            MakePopUps();
            GameObject go = Obj("StarterPack");
            GameObject button = Obj("button", null, go);
            // The button field is private, so it is injected through reflection before the
            // component starts.
            StarterPackManager pack = Add<StarterPackManager>(go, s => typeof(StarterPackManager).GetField("starterPackButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, button));
            On(go);
            EngineHost.Frame();

            pack.StarterPack();
            Assert.Equal("Starter pack", popUp.titleLabel.text);
            popUp.OnSelect();
            Assert.True(button.activeSelf);
            // Buying a different product leaves the button visible; only a completed starter_pack
            // purchase hides it.
            IAP.instance.BuyProduct("gold_pack_1");
            BillingStore.CompletePurchaseForTest("gold_pack_1");
            Assert.True(button.activeSelf);
            BillingStore.CompletePurchaseForTest("starter_pack");
            Assert.False(button.activeSelf);
            go.SetActive(false);

            // Resetting the engine while keeping PlayerPrefs shows the purchase is remembered: a
            // fresh manager hides its button on start.
            EngineHost.Reset(keepPlayerPrefs: true);
            GameObject again = Obj("StarterPack2");
            GameObject button2 = Obj("button", null, again);
            Add<StarterPackManager>(again, s => typeof(StarterPackManager).GetField("starterPackButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, button2));
            On(again);
            EngineHost.Frame();
            Assert.False(button2.activeSelf);
        }

        [Fact]
        public void Job_ShareListsAssetsAndHandsTheMessageToAndroid()
        {
            // A unique temporary folder stands in for streaming assets and holds one 12-byte
            // image, so the logged size and path are known in advance.
            string dir = Path.Combine(Path.GetTempPath(), "share_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "dd_img.jpeg"), new byte[12]);
            Application.streamingAssetsPath = dir;
            GameObject go = Obj("Share");
            Add<ShareManager>(go);
            GameObject menu = Obj("MainMenu");
            MainMenu mainMenu = Add<MainMenu>(menu);
            On(go, menu);
            EngineHost.Frame();

            ShareManager.instance.ListFiles();
            Assert.True(Logged("Log", "size: 12 , file: " + Path.Combine(dir, "dd_img.jpeg")));

            // Switching to Android makes ShareApp build its share intent through
            // AndroidJavaObject, whose recorded calls are cleared first so only this share's calls
            // are checked.
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.Calls.Clear();
            mainMenu.ShareApp();
            Assert.Contains("android.content.Intent.putExtra(, Come and play with me! https://example.com/app)", AndroidJavaObject.Calls);
            Assert.Contains("android.net.Uri.parse(file://" + dir + "/dd_img.jpeg)", AndroidJavaObject.Calls);
            Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith(".startActivity(android.content.Intent.createChooser)"));
            // The temporary folder is removed only after every assertion has passed.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Job_FieldCheatSendsOneInfoErrorEvent()
        {
            GameObject go = Obj("HackDetector");
            Add<HackDetector>(go);
            On(go);
            // One detection must produce exactly one recorded event, the info-level error below,
            // and nothing else.
            OPS.AntiCheat.Detector.FieldCheatDetector.Detect();
            Assert.Equal(new[] { "Error:Info:Player trying to cheat field" }, GameAnalyticsSDK.GameAnalytics.Events);
        }

        [Fact]
        public void Job_FieldSyncRoundTripsWholeAndByDirtyMask()
        {
            GameObject a = Obj("a"), b = Obj("b");
            FieldBehaviour source = Add<FieldBehaviour>(a), copy = Add<FieldBehaviour>(b);
            On(a, b);
            // Setting through the generated Network property marks the field dirty, which the
            // dirty-mask round trip below depends on.
            source.NetworkmyFloatField = 2.5f;
            NetworkWriter whole = new NetworkWriter();
            // An initial-state write always carries the value and returns true; the copy reads it
            // with the same initial flag.
            Assert.True(source.OnSerialize(whole, true));
            copy.OnDeserialize(new NetworkReader(whole.ToArray()), true);
            Assert.Equal(2.5f, copy.myFloatField);

            source.NetworkmyFloatField = 7f;
            NetworkWriter dirty = new NetworkWriter();
            Assert.True(source.OnSerialize(dirty, false));
            copy.OnDeserialize(new NetworkReader(dirty.ToArray()), false);
            Assert.Equal(7f, copy.myFloatField);

            // Once dirty bits are cleared, a delta write reports nothing to send, and reading it
            // must leave the copy's locally set 1 unchanged.
            source.ClearAllDirtyBits();
            NetworkWriter clean = new NetworkWriter();
            Assert.False(source.OnSerialize(clean, false));
            copy.myFloatField = 1f;
            copy.OnDeserialize(new NetworkReader(clean.ToArray()), false);
            Assert.Equal(1f, copy.myFloatField);
        }

        [Fact]
        public void Job_FirstInstallIsReportedOnceAndDebugOnlyLogs()
        {
            UnityEngine.Analytics.Analytics.Sent.Clear();
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.Answers["getInstallerPackageName"] = "com.android.vending";
            // Initialising twice must still send the first-install event once: Single throws if
            // two were sent, and the flag saved in PlayerPrefs marks the install as reported.
            Melmera.Analytics.Analytics.Initialize();
            Melmera.Analytics.Analytics.Initialize();
            AndroidJavaObject.Answers.Clear();
            var sent = UnityEngine.Analytics.Analytics.Sent.Single();
            Assert.Equal("newInstalation", sent.Key);
            Assert.Equal(RuntimePlatform.Android, sent.Value["platform"]);
            Assert.Equal("com.android.vending", sent.Value["marketPlace"]);
            Assert.Equal(1, PlayerPrefs.GetInt("newInstalation"));

            // With debug logging on, a custom event is logged as a warning with its parameters and
            // is not added to the sent list, which still holds only the install event.
            Melmera.DebugU.enabled = true;
            Melmera.Analytics.Analytics.SendCustomEvent("level_up", new Dictionary<string, object> { { "level", 2 } });
            Assert.Single(UnityEngine.Analytics.Analytics.Sent);
            Assert.True(Logged("Warning", "SendEvent(level_up: {level: 2})"));
        }

        [Fact]
        public void Job_DropRateIsWeightedAndKeepsTheCallersRandomState()
        {
            // A single weight, or none at all, always gives index 0.
            Assert.Equal(0, Loot.LootMath.GetDropRate(5f));
            Assert.Equal(0, Loot.LootMath.GetDropRate());
            UnityEngine.Random.InitState(42);
            UnityEngine.Random.State before = UnityEngine.Random.state;
            // Weights 0 and 1 must pick index 1, and the call must restore UnityEngine.Random's
            // state, so a caller's seeded sequence is not disturbed.
            Assert.Equal(1, Loot.LootMath.GetDropRate(0f, 1f));
            Assert.Equal(before, UnityEngine.Random.state);
            Assert.Equal(2, Loot.LootMath.GetDropRate(0f, 0f, 3f));
            float[] weights = { 1f, 2f };
            // The count overload scales the passed array in place: with 3, the weights 1 and 2
            // become 3 and 6.
            Loot.LootMath.GetDropRate(3, weights);
            Assert.Equal(new[] { 3f, 6f }, weights);
            // Draws in the same clock tick still roll apart: two draws in a row match about half the time.
            int[] rolls = Enumerable.Range(0, 4000).Select(i => Loot.LootMath.GetDropRate(1f, 1f)).ToArray();
            // With two equal weights, each of the 3999 neighbouring pairs matches with probability
            // one half, about 2000, so 1800 to 2200 leaves room for chance.
            Assert.InRange(Enumerable.Range(1, 3999).Count(i => rolls[i] == rolls[i - 1]), 1800, 2200);
        }

        [Fact]
        public void Job_DontDestroyKeepsItsObjectAndTextCorrectorTogglesOncePerEnable()
        {
            // The registered scene builds one new object; loading it checks that the DontDestroy
            // object is not destroyed with the old scene.
            EngineHost.RegisterScene("Next", () => new GameObject("built"));
            GameObject kept = Obj("Kept");
            Add<DontDestroy>(kept);
            GameObject label = Obj("label");
            EnableCounter counter = Add<EnableCounter>(label);
            GameObject fixer = Obj("fixer");
            // The private go field is pointed at the label through reflection, so the corrector
            // toggles that object.
            Add<TextCorrectorapFont>(fixer, f => typeof(TextCorrectorapFont).GetField("go", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, label));
            On(kept, label, fixer);
            EngineHost.Run(0.1f);
            // Two enables after start are the label's first activation plus one off-and-on toggle
            // by the corrector; re-enabling the corrector toggles the label once more, giving 3.
            Assert.Equal(2, counter.enables);
            fixer.SetActive(false);
            fixer.SetActive(true);
            EngineHost.Frame();
            Assert.Equal(3, counter.enables);

            UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
            Assert.True(kept != null);
        }
    }
}
