/*
 * Drives the survival manager through whole runs in a host world built from inactive objects. The
 * three runs are a wave-and-boss run that pays gold and records best wave and time, a death screen
 * with revive, retry and main-menu buttons, and a quick tournament whose death ends in the
 * tournament manager. MakeSurvival registers enemy prefabs as resources, builds an inactive room
 * template with spawn points, and wires every manager the survival manager is given. It then
 * switches them all on and runs one frame. Each test sets the static Constants.gameMode before
 * building, moves time with EngineHost.Run and presses buttons by SendMessage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>An enemy prefab as the host has it: it answers the survival manager's messages.</summary>
    public class EnemyStub : MonoBehaviour
    {
        /// <summary>
        /// Counts Init messages, so a test can check each spawned enemy was initialised exactly
        /// once.
        /// </summary>
        public int inits;
        /// <summary>
        /// Set by the SetBoss message; KillAll passes it on as the EnemyKilled argument.
        /// </summary>
        public bool boss;
        /// <summary>
        /// Private, so it is reached only through SendMessage by name.
        /// </summary>
        void Init() { inits++; }
        void SetBoss(bool value) { boss = value; }
    }

    public class SurvivalTests : TestWorld
    {
        SurvivalManager survival;
        GameObject globalsGO, tournamentEnd;
        UILabel overlay;

        /// <summary>
        /// Obj with a parent gives an active child, so each label is created active under parent
        /// and then gets its UILabel.
        /// </summary>
        static UILabel Label(string name, GameObject parent) { return Add<UILabel>(Obj(name, null, parent)); }

        /// <summary>
        /// Builds the player first, then everything the survival manager is wired to. Roots stay
        /// inactive until On at the end, so components are fully wired before Unity wakes them.
        /// </summary>
        void MakeSurvival()
        {
            MakePlayer();
            // Each prefab is registered under Prefabs/ plus its name and carries an EnemyStub, so
            // spawned clones answer Init and SetBoss.
            foreach (string p in new[] { "Skeleton", "Archer", "Orc", "SkeletonKing" })
            {
                GameObject prefab = new GameObject(p);
                prefab.AddComponent<EnemyStub>();
                EngineHost.RegisterResource("Prefabs/" + p, prefab);
            }
            GameObject room = new GameObject("SurvivalRoom");
            // The room stays inactive as a template that the manager is handed.
            room.SetActive(false);
            GameObject spawn = Obj("EnemySpawn", null, room);
            // Two spawn points at local (0,0,5) and (10,0,5); the first test expects wave 1
            // enemies at x 0 and 10.
            for (int i = 0; i < 2; i++) Obj("spawn" + i, null, spawn).transform.localPosition = new Vector3(10 * i, 0, 5);
            Obj("BossSpawnPoint", null, room).transform.localPosition = new Vector3(0, 0, 9);
            // The first test expects the player here, at (0,0,-5), after Init.
            Obj("PlayerSpawnPoint", null, room).transform.localPosition = new Vector3(0, 0, -5);

            GameObject dungeon = Obj("Dungeon");
            // Five 4x4 textures; the first test checks that the lightmap set by PrepareSurvival is
            // one of them.
            Add<DungeonManager>(dungeon, d => d.lightMaps = Enumerable.Range(0, 5).Select(i => new Texture2D(4, 4)).ToArray());
            globalsGO = Obj("_Main Camera", "MainCamera");
            // The overlay label is kept so tests can read the "Wave N" banner.
            Add<Globals>(globalsGO, g => overlay = g.overlayLabel = Label("overlay", globalsGO));
            GameObject itemSlots = Obj("ItemSlots");
            Add<ItemSlots>(itemSlots);
            GameObject tournament = Obj("Tournament");
            tournamentEnd = Obj("end", null, tournament);
            // Hidden at start; the tournament test checks it opens on death.
            tournamentEnd.SetActive(false);
            Add<TournamentManager>(tournament, t => t.tournamentEndScreen = tournamentEnd);
            GameObject tutorial = Obj("Tutorial");
            Add<TutorialController>(tutorial, t => { t.tutorialPanel = Obj("panel", null, tutorial); t.tutorialLabel = Label("text", tutorial); });
            GameObject store = Obj("TournamentStore");
            Add<TournamentStore>(store, s => s.tabs = new[] { Obj("rewards", null, store), Obj("items", null, store) });

            GameObject go = Obj("Survival");
            survival = Add<SurvivalManager>(go, s =>
            {
                s.roomPrefab = room;
                s.tournamentStore = store;
                s.reviveCost = new ItemCost(200, ItemCost.CURRENCY_TYPE.GOLD);
                s.timerLabel = Label("timer", go);
                s.EndSurvivalScreen = Obj("end", null, go);
                s.EndSurvivalScreen.SetActive(false);
                s.PostWaveScreen = Obj("post", null, go);
                s.PostWaveScreen.SetActive(false);
                // Fills public label fields by name through reflection; a name with no public
                // field makes GetField return null and SetValue then fails.
                foreach (string f in new[] { "EndSurvivalTitle", "EndSurvivalWave", "EndSurvivalWaveRec", "EndSurvivalTime", "EndSurvivalTimeRec", "EndSurvivalScore", "EndSurvivalScoreRec", "EndSurvivalGold", "EndSurvivalGem", "reviveCostLabel", "reviveRemaining", "PostWaveTitle", "PostWaveGold", "PostWaveGem" })
                    typeof(SurvivalManager).GetField(f).SetValue(s, Label(f, go));
                s.EndSurvivalFreeGold = Obj("free", null, go);
                s.reviveIcon = Add<UISprite>(Obj("reviveIcon", null, go));
                GameObject revive = Obj("revive", null, go);
                Add<UIButton>(revive);
                s.reviveBtnState = Add<UIButtonState>(revive);
            });
            // One lightmap slot, whose color map the first test compares with the dungeon's
            // textures after PrepareSurvival.
            LightmapSettings.lightmaps = new[] { new LightmapData() };
            On(dungeon, globalsGO, itemSlots, tournament, tutorial, store, go);
            EngineHost.Frame();
        }

        /// <summary>
        /// KillAll deactivates enemies rather than destroying them, so both null and inactive
        /// entries are filtered out.
        /// </summary>
        GameObject[] LiveEnemies() { return survival.enemies.Where(e => e != null && e.activeSelf).ToArray(); }

        void KillAll()
        {
            // Deactivates each live enemy and reports it with its own boss flag.
            foreach (GameObject e in LiveEnemies()) { e.SetActive(false); survival.SendMessage("EnemyKilled", e.GetComponent<EnemyStub>().boss); }
        }

        [Fact]
        public void Job_SurvivalRunsWavesOfEnemiesAndABossAndPaysEachWave()
        {
            Constants.gameMode = Constants.GAME_MODE.SURVIVAL;
            MakeSurvival();
            survival.PrepareSurvival();
            Assert.Equal(3, survival.waves.Count);
            Assert.Contains(LightmapSettings.lightmaps[0].lightmapColor, DungeonManager.instance.lightMaps);
            survival.Init();
            Assert.Equal(new Vector3(0, 0, -5), player.transform.position);
            // Init marks the first tutorial as seen.
            Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_1"));

            EngineHost.Run(1.1f);
            Assert.Equal("Wave 1", overlay.text);
            EngineHost.Run(3f);
            Assert.Equal(SurvivalManager.SURVIVAL_STATE.ENEMIES, survival.state);
            EngineHost.Run(2.5f);
            GameObject[] wave1 = LiveEnemies();
            Assert.Equal(2, wave1.Length);
            Assert.Equal(new[] { 0f, 10f }, wave1.Select(e => e.transform.position.x).OrderBy(x => x));
            Assert.All(wave1, e => Assert.Equal(1, e.GetComponent<EnemyStub>().inits));
            // The player's SkillController holds the very same enemy list, not a copy.
            Assert.Same(survival.enemies, player.GetComponent<SkillController>().enemies);

            KillAll();
            EngineHost.Run(1.1f);
            Assert.Equal(SurvivalManager.SURVIVAL_STATE.POSTWAVE, survival.state);
            Assert.Equal(50, Profile.gold);
            EngineHost.Run(4.1f);
            Assert.True(survival.PostWaveScreen.activeSelf);
            Assert.Equal("Wave 1 completed", survival.PostWaveTitle.text);
            survival.SendMessage("PostWaveButton");
            EngineHost.Run(2.1f);
            Assert.Equal(1, survival.currentWaveIndex);

            // Runs on until wave 2's enemies are up before they are killed.
            EngineHost.Run(4.1f + 3 * 1.1f);
            KillAll();
            EngineHost.Run(4.2f);
            Assert.Equal(SurvivalManager.SURVIVAL_STATE.BOSS, survival.state);
            GameObject boss = GameObject.Find("SkeletonKing(Clone)");
            Assert.True(boss.GetComponent<EnemyStub>().boss);
            Assert.Same(boss, player.GetComponent<SkillController>().boss);
            // The boss kill is reported by hand, without deactivating the boss.
            survival.SendMessage("EnemyKilled", true);
            EngineHost.Run(0.1f);
            Assert.Equal(130, Profile.gold);
            Assert.Equal(1, Profile.gems);
            Assert.Equal(2, PlayerPrefs.GetInt(Constants.SURVIVAL_BESTWAVE_KEY));
            // Counts every kill across both waves and the boss.
            Assert.Equal(6, survival.totalEnemiesKilled);

            EngineHost.Run(4.1f);
            survival.SendMessage("PostWaveButton");
            EngineHost.Run(9f);
            // 1500 damage kills the player and ends the run.
            pc.TakeDamage(1500f, false);
            int record = PlayerPrefs.GetInt(Constants.SURVIVAL_BESTTIME_KEY);
            // The best time is the time of the last completed wave, not the total time, which runs
            // more than two seconds past it.
            Assert.Equal(survival.lastCompletedWaveTime, record);
            Assert.True(survival.totalTime > record + 2);
            // Shown green as minutes and seconds, for example 75 s as 01:15.
            Assert.Equal(string.Format("[00bb00]{0:D2}:{1:D2}", record / 60, record % 60), survival.EndSurvivalTime.text);
        }

        [Fact]
        public void DeathShowsRecordsAndReviveOrRetryGoesOn()
        {
            Constants.gameMode = Constants.GAME_MODE.SURVIVAL;
            PlayerPrefs.SetInt(Constants.SURVIVAL_BESTWAVE_KEY, 3);
            MakeSurvival();
            survival.PrepareSurvival();
            survival.Init();
            EngineHost.Run(6f);
            pc.AttackButton();
            EngineHost.Frame();
            // The RPC and the direct hit together bring the player to DYING.
            player.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, 1500f, false);
            pc.TakeDamage(10f, false);
            EngineHost.Frame();
            Assert.Equal(STATE.DYING, pc.state);
            // Exactly one progression-complete analytics event is sent for the death.
            Assert.Single(GameAnalyticsSDK.GameAnalytics.Events, e => e.StartsWith("Progression:Complete"));
            Assert.True(survival.EndSurvivalScreen.activeSelf);
            Assert.Equal("You reached wave 0", survival.EndSurvivalTitle.text);
            Assert.Equal("3", survival.EndSurvivalWaveRec.text);
            Assert.Equal("x 3", survival.reviveRemaining.text);
            // The game is paused while the end screen is up.
            Assert.Equal(0f, Time.timeScale);

            // With no gold the 200-gold revive fails and the screen stays.
            survival.SendMessage("ReviveButton");
            Assert.True(survival.EndSurvivalScreen.activeSelf);
            // With 250 gold the revive spends 200, leaving 50. Remaining revives drop from 3 to 2,
            // time resumes and life and bar are full again.
            Profile.AddGold(250);
            survival.SendMessage("ReviveButton");
            Assert.False(survival.EndSurvivalScreen.activeSelf);
            Assert.Equal(50, Profile.gold);
            Assert.Equal(2, survival.remainingRevives);
            Assert.Equal(SurvivalManager.SURVIVAL_STATE.ENEMIES, survival.state);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(100, pc.pseudoLife);
            Assert.Equal(1f, lifeBarGO.GetComponent<UISlider>().sliderValue);
            EngineHost.Frame();
            pc.AttackButton();
            // The revived player can attack again.
            Assert.True(pc.myAnimation.IsPlaying(Globals.ANIM_ATTACK1));
            EngineHost.Run(0.3f);
            Assert.Equal(STATE.IDLE, pc.state);

            pc.TakeDamage(1500f, false);
            EngineHost.Frame();
            // Retry restores the full revive count and restarts at wave index 0.
            survival.SendMessage("RetryButton");
            Assert.Equal(Constants.SURVIVAL_MAX_REVIVES, survival.remainingRevives);
            EngineHost.Run(4.2f);
            Assert.Equal(SurvivalManager.SURVIVAL_STATE.ENEMIES, survival.state);
            Assert.Equal(0, survival.currentWaveIndex);

            bool loaded = false;
            // The callback records that MainMenuButton loaded the MainMenu scene.
            EngineHost.RegisterScene("MainMenu", () => loaded = true);
            survival.SendMessage("MainMenuButton");
            Assert.True(loaded);
        }

        [Fact]
        public void TournamentStartsLaterAndEndsInTheTournamentManager()
        {
            Constants.gameMode = Constants.GAME_MODE.TOURNAMENT_QUICK;
            MakeSurvival();
            survival.PrepareSurvival();
            Assert.False(survival.timerLabel.gameObject.activeSelf);
            survival.Init();
            Assert.Equal(1, survival.currentWaveIndex);
            EngineHost.Run(1.1f);
            Assert.Equal("Wave 1", overlay.text);
            pc.TakeDamage(1500f, false);
            EngineHost.Frame();
            Assert.True(tournamentEnd.activeSelf);
            Assert.False(survival.EndSurvivalScreen.activeSelf);
            // Puts the static game mode back to STORY.
            Constants.gameMode = Constants.GAME_MODE.STORY;
        }
    }
}
