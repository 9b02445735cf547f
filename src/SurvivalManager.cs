/*
 * Runs a wave-based survival or tournament run. PrepareSurvival builds one wave per dungeon of the
 * survival world and resets the run counters; Init then sets up the current wave's room, enemy
 * pools and boss and enters PREWAVE. State changes go through the ChangeState coroutine, which
 * sets the state at once and then waits. Meanwhile Update advances the timer, spawns pooled
 * enemies on an interval and moves on to BOSS and POSTWAVE once the wave's kill counts are met.
 * POSTWAVE awards prizes, saves records and calls Init for the next wave, or ends the run after
 * the last one. Death opens an end screen whose buttons revive into the previous state, restart
 * through PrepareSurvival and Init, or return to the main menu.
 */
using UnityEngine;
using GameAnalyticsSDK;

using System;
using System.Collections;
using System.Collections.Generic;

public class SurvivalManager : MonoBehaviour {
	
	public SURVIVAL_STATE state;
	/// <summary>
	/// Holds the state from before the latest ChangeState; ReviveButton restores it, so a revive
	/// resumes whatever phase was running at death.
	/// </summary>
	private SURVIVAL_STATE previousState;

	#region Tournament
	private bool isTournament;
	#endregion
	
	#region Waves
	public int currentWaveIndex;
	/// <summary>
	/// Rebuilt by LoadWavesFromWorldsInfo. WaveInfo objects change during play (qt counts down as
	/// enemies spawn), so a fresh build is what resets a run.
	/// </summary>
	public List<WaveInfo> waves = new List<WaveInfo>();
	private WaveInfo currentWave;
	public float enemySpawnInterval = 1.0f;
	private float enemySpawnTimer;
	#endregion
	
	#region Room variables
	public GameObject roomPrefab;
	private GameObject survivalRoom;
	private Transform playerSpawnPoint;
	private Transform[] spawnPoints;
	private Transform bossSpawnPoint;
	
	/// <summary>
	/// Round-robin index into spawnPoints; it is reset to 0 in PREWAVE and wrapped in Update before
	/// use.
	/// </summary>
	private int spawnPointToUse;
	#endregion
	
	#region End stats
	public int currentBestWave;
	/// <summary>
	/// Loaded once per run in PrepareSurvival and not refreshed by SaveHighscore, so every record
	/// check in a run compares against the values from its start.
	/// </summary>
	public float currentBestTime;
	public int currentHighscore;
	public int totalEnemiesKilled;
	public float totalTime;
	/// <summary>
	/// Whole seconds of totalTime when the last wave was cleared; a death saves and shows this
	/// instead of the running time.
	/// </summary>
	public int lastCompletedWaveTime;
	
	public ItemCost reviveCost;
	public int remainingRevives;
	private int totalGoldAwarded;
	private int totalGemAwarded;
	
	/// <summary>
	/// Flags for the wave, time and score records, set by SaveHighscore and read by
	/// ShowEndSurvivalScreen to mark beaten stats.
	/// </summary>
	public bool[] brokenRecords;
	private Color recordColor = new Color(0,170,0);
	#endregion
	
	#region Enemies Pool
	private GameObject[] enemiesPrefabs;
	/// <summary>
	/// One array of 10 instances per enemy type, index-aligned with currentWave.enemies and
	/// enemiesPrefabs.
	/// </summary>
	private List<GameObject[]> enemiesPool = new List<GameObject[]>();
	/// <summary>
	/// The single boss instance for the current wave, or null when the wave has no boss;
	/// ChangeState uses the null to skip straight to POSTWAVE.
	/// </summary>
	private GameObject bossPool;
	#endregion
	
	#region Enemies
	/// <summary>
	/// Fixed-size set of live enemy slots. Its length caps how many enemies can be active at once,
	/// and the whole array is sent to the player after each change.
	/// </summary>
	public GameObject[] enemies;
	#endregion
	
	#region Screens
    [HideInInspector]
    public UILabel timerLabel;
	[HideInInspector]
	public GameObject EndSurvivalScreen;
	[HideInInspector]
	public UILabel EndSurvivalTitle;
	[HideInInspector]
	public UILabel EndSurvivalWave;
	[HideInInspector]
	public UILabel EndSurvivalWaveRec;
	[HideInInspector]
	public UILabel EndSurvivalTime;
	[HideInInspector]
	public UILabel EndSurvivalTimeRec;
	[HideInInspector]
	public UILabel EndSurvivalScore;
	[HideInInspector]
	public UILabel EndSurvivalScoreRec;
	[HideInInspector]
	public UILabel EndSurvivalGold;
	[HideInInspector]
	public UILabel EndSurvivalGem;
	[HideInInspector]
	public GameObject EndSurvivalFreeGold;
	
	[HideInInspector]
	public UIButtonState reviveBtnState;
	[HideInInspector]
	public UISprite reviveIcon;
	[HideInInspector]
	public UILabel reviveCostLabel;
	[HideInInspector]
	public UILabel reviveRemaining;
	
	[HideInInspector]
	public GameObject PostWaveScreen;
	[HideInInspector]
	public UILabel PostWaveTitle;
	[HideInInspector]
	public UILabel PostWaveGold;
	[HideInInspector]
	public UILabel PostWaveGem;
	#endregion
	
	#region Aux
	private DungeonManager dungeonMgr;
	private GameObject player;
	private GameObject globals;
	private ItemSlots itemSlots;
	private TournamentManager tournamentMgr;
	
	public GameObject tournamentStore;
	#endregion
	
	void Awake () {
		dungeonMgr = GameObject.Find( "Dungeon" ).GetComponent<DungeonManager> ();
		player = GameObject.Find("warrior_opt");
		globals = GameObject.Find("_Main Camera");
		itemSlots = GameObject.Find("ItemSlots").GetComponent<ItemSlots>();
		tournamentMgr = GameObject.Find("Tournament").GetComponent<TournamentManager>();
					
		enemies = new GameObject[Constants.SURVIVAL_MAX_ENEMIES];
		
		// Worlds data has to be loaded before PrepareSurvival looks up the survival world.
		dungeonMgr.LoadWorldsXML();
		timerLabel.gameObject.SetActive(false);
	}	
	
	/// <summary>
	/// Must run before Init, which indexes waves by currentWaveIndex; RetryButton relies on it to
	/// reset the counters and rebuild the wave data.
	/// </summary>
	public void PrepareSurvival(){
		isTournament = Constants.gameMode == Constants.GAME_MODE.TOURNAMENT_QUICK || Constants.gameMode == Constants.GAME_MODE.TOURNAMENT_HARD;
		
		LoadWavesFromWorldsInfo();
		currentBestWave = PlayerPrefs.GetInt(Constants.SURVIVAL_BESTWAVE_KEY, 0);
		// The default of 3599 seconds shows as 59:59 through TimeToString.
		currentBestTime = PlayerPrefs.GetInt(Constants.SURVIVAL_BESTTIME_KEY, 3599);
		currentHighscore = PlayerPrefs.GetInt(Constants.SURVIVAL_HIGHSCORE_KEY, 0);
		
		if (!isTournament) timerLabel.gameObject.SetActive(true);
		itemSlots.NewGameStarted();
		
		currentWaveIndex = isTournament ? Constants.TOURNAMENT_STARTING_WAVE : Constants.SURVIVAL_STARTING_WAVE; //Está uno pasado por que la lista arranca desde 0.
		enemySpawnTimer = 0;
				
		brokenRecords = new bool[3];
		totalEnemiesKilled = 0;
		totalTime = 0;
		totalGoldAwarded = 0;
		totalGemAwarded = 0;
		lastCompletedWaveTime = 0;
		remainingRevives = Constants.SURVIVAL_MAX_REVIVES;
		
		LightmapData[] lightMap  = LightmapSettings.lightmaps;
		if (lightMap != null && lightMap.Length > 0){
			// Random.Range with ints excludes 49, giving 1 to 48; dividing by 10 picks lightMaps
			// index 0 to 4, so 37 gives 3.
			lightMap[0].lightmapColor = DungeonManager.instance.lightMaps[UnityEngine.Random.Range(1,49)/10];
			LightmapSettings.lightmaps = lightMap;
		}
		
		tournamentStore.GetComponent<TournamentStore>().Init();
		tournamentStore.GetComponent<TournamentStore>().ShowTournamentStoreTab(TournamentStore.TOURNAMENT_STORE_TABS.Rewards);
		
		string playhavenId = (Constants.gameMode == Constants.GAME_MODE.SURVIVAL)? Constants.PLAYHAVEN_SURVIVAL : Constants.PLAYHAVEN_TOURNAMENT;
		AdsManager.ShowAds ();
		Debug.Log ("PrepareSurvival."+playhavenId);
	}
	
	/// <summary>
	/// Sets up the wave at currentWaveIndex. Pools are destroyed before they are rebuilt because
	/// PreloadEnemies appends to enemiesPool, and stale arrays would shift the type indices that
	/// ActivateEnemy uses.
	/// </summary>
	public void Init(){
		
		currentWave = waves[currentWaveIndex];
		SetSurvivalRoom();
		
		UnloadEnemies();
		UnloadBoss();
		SetEnemiesPrefabs();
		PreloadEnemies();
		PreloadBoss();
	
		//Analytics, on the run's first wave only
		if (currentWaveIndex == (isTournament ? Constants.TOURNAMENT_STARTING_WAVE : Constants.SURVIVAL_STARTING_WAVE)) {
			if (Constants.gameMode == Constants.GAME_MODE.SURVIVAL) {
				EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_SURVIVAL, Constants.ANALYTICS_ACT_SURVIVAL_STARTED, null, 1, true);
			}

			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Survival");
		}
		
		GameObject.Find("Tutorial").SendMessage("ShowTutorial", 1);

		StartCoroutine(ChangeState(SURVIVAL_STATE.PREWAVE));
	}
	
	void Update () {
		
		// The run timer pauses between waves. It reads scaled deltaTime, so it also stops while a
		// screen sets timeScale to 0.
		if(state != SURVIVAL_STATE.PREWAVE && state != SURVIVAL_STATE.POSTWAVE){
			totalTime += Time.deltaTime;
			timerLabel.text = TimeToString(totalTime);
		}
		
		switch (state) {
			case SURVIVAL_STATE.PREWAVE: break;
			case SURVIVAL_STATE.ENEMIES:
				enemySpawnTimer += Time.deltaTime;
				if (enemySpawnTimer >= enemySpawnInterval) {
					// A random type is tried each time the interval elapses. When that type is
					// used up or no instance is free, the timer is not reset and another pick
					// happens on the next frame.
					int i = UnityEngine.Random.Range(0, currentWave.enemies.Count);
					if(currentWave.enemies[i].qt > 0){
	
						if(spawnPointToUse == spawnPoints.Length) spawnPointToUse = 0;
							
						if(ActivateEnemy(spawnPoints[spawnPointToUse].position, i)){
							currentWave.enemies[i].qt--;
							spawnPointToUse++;
							enemySpawnTimer = 0;
						}
						
					}
					
					// Checked only after the interval elapses; ChangeState sets the state
					// synchronously, so this fires once.
					if(currentWave.enemiesKilled >= currentWave.enemiesTotal) {
						StartCoroutine(ChangeState(SURVIVAL_STATE.BOSS));
					}
				}
				break;
			case SURVIVAL_STATE.BOSS:
				if(currentWave.bossKilled){
					StartCoroutine(ChangeState(SURVIVAL_STATE.POSTWAVE));
				}
				break;
			case SURVIVAL_STATE.POSTWAVE: break;
			case SURVIVAL_STATE.DIED: break;
		}
	}	
	
	/// <summary>
	/// The new state is assigned before the first yield, so Update changes behaviour in the same
	/// frame while the waits below run.
	/// </summary>
	IEnumerator ChangeState(SURVIVAL_STATE newState){
		Debug.LogWarning("(ChangeState) state: "+newState);
		previousState = state;
		state = newState;

		switch (newState) {
			case SURVIVAL_STATE.PREWAVE:
				yield return new WaitForSeconds(1f);
				// waveNumber is 1-based and equals index + 1, so the first wave of a run, at the
				// starting index, shows as 1.
				int waveNumberToShow = currentWave.waveNumber - (isTournament ? Constants.TOURNAMENT_STARTING_WAVE : Constants.SURVIVAL_STARTING_WAVE);
				globals.SendMessage("ShowOverlayTextReceiver", string.Format(Localization.Get("STR_WAVE_START"), waveNumberToShow.ToString()));
			
				spawnPointToUse = 0;
				
				yield return new WaitForSeconds(3f);
				StartCoroutine(ChangeState(SURVIVAL_STATE.ENEMIES));
				break;
			case SURVIVAL_STATE.ENEMIES:
				enemySpawnTimer = 0;
				break;
			case SURVIVAL_STATE.BOSS:
				if (bossPool != null) {
					yield return new WaitForSeconds(3f);
					ActivateBoss(bossSpawnPoint.transform.position);
				}
				else {
					StartCoroutine(ChangeState(SURVIVAL_STATE.POSTWAVE));
				}
				break;
			case SURVIVAL_STATE.POSTWAVE:
				if(!isTournament){
					SaveHighscore(currentWave.waveNumber, totalEnemiesKilled, totalTime);
					lastCompletedWaveTime = (int)totalTime;
					
					if (currentWave.goldPrize > 0) {
						Profile.AddGold(currentWave.goldPrize, true);
						totalGoldAwarded += currentWave.goldPrize;
						GameAnalytics.NewResourceEvent(GAResourceFlowType.Source,ItemCost.CURRENCY_TYPE.GOLD.ToString(), currentWave.goldPrize, "Survival", "Gold");
					}
					if (currentWave.gemPrize > 0) {
						Profile.AddGem(currentWave.gemPrize, true);
						totalGemAwarded += currentWave.gemPrize;
						GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, ItemCost.CURRENCY_TYPE.GEM.ToString(), currentWave.gemPrize, "Survival", "Gem");
					}
					
					yield return new WaitForSeconds(4f);
					
					if(currentWaveIndex == waves.Count-1){
						ShowEndSurvivalScreen(true);
					} else {
						ShowPostWaveScreen();
						// ShowPostWaveScreen set timeScale to 0 and WaitForSeconds uses scaled
						// time, so this wait only ends 2 seconds after PostWaveButton unpauses.
						yield return new WaitForSeconds(2f);
						
						currentWaveIndex++;
						Init();
					}
				}
				else{
					yield return new WaitForSeconds(4f);
					
					if(currentWaveIndex == waves.Count-1){
						tournamentMgr.TournamentEnd();
					} else {
						currentWaveIndex++;
						Init();
					}
				}
				break;
			case SURVIVAL_STATE.DIED:
				if(!isTournament){
					// The current wave was not cleared, so the previous wave number and the time
					// at its completion are saved.
					SaveHighscore(currentWave.waveNumber-1, totalEnemiesKilled, lastCompletedWaveTime);
					EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_SURVIVAL, Constants.ANALYTICS_ACT_SURVIVAL_COMPLETED, null, currentWave.waveNumber-1, true);
					GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Survival", currentWave.waveNumber-1);	
					ShowEndSurvivalScreen(false);
				}
				else{
					tournamentMgr.TournamentEnd();
				}
				break;
		}
		
	}

	private void PlayerKilled(){
		StartCoroutine(ChangeState(SURVIVAL_STATE.DIED));
	}
	
	/// <summary>
	/// Each kill adds 10 to the score in tournaments and 1 in survival; SaveHighscore and the end
	/// screen treat totalEnemiesKilled as the score.
	/// </summary>
	private void EnemyKilled(bool isBoss){
		if(!isBoss){
			currentWave.enemiesKilled++;
		}
		else{
			currentWave.bossKilled = true;
		}
		
		if(isTournament){
			totalEnemiesKilled += 10;
		} else {
			totalEnemiesKilled += 1;
		}

	}
	
	/// <summary>
	/// Counts enemies still to spawn, not those still alive, since qt drops when an enemy is
	/// activated.
	/// </summary>
	private int getRemainingEnemies (){
		int total = 0;
		
		for (int i = 0; i < currentWave.enemies.Count; i++) {
			total += currentWave.enemies[i].qt;				
		}
		
		return total;
	}
	
	#region Setters
	private void LoadWavesFromWorldsInfo (){
		DungeonManager.World world = dungeonMgr.findWorld (Constants.SURVIVAL_MODE_WORLD_INDEX);
		int waveNumber = 1;
		
		waves.Clear();
		
		// One wave per dungeon, in list order, numbered from 1. Only the first enemiesType list is
		// used, and survivalRewards supplies gold at index 0 and gems at index 1.
		foreach(DungeonManager.World.Dungeon dungeon in world.dungeons){
			WaveInfo wi = new WaveInfo();
			wi.waveNumber = waveNumber;
			wi.goldPrize = dungeon.survivalRewards[0];
			wi.gemPrize = dungeon.survivalRewards[1];
			
			wi.enemies = new List<WaveInfo.Enemy>();
			
			foreach(DungeonManager.World.Dungeon.Enemy en in dungeon.enemiesType[0]) {
				WaveInfo.Enemy e = new WaveInfo.Enemy();
				e.prefab = en.prefab;
				e.qt = en.qt; 
				e.killedQt = 0;
				
				wi.enemiesTotal += en.qt;
				wi.enemies.Add(e);
			}
			
			if(!dungeon.bossPrefabName.Equals(string.Empty)) {
				wi.bossPrefabName = dungeon.bossPrefabName;
			} else {
				wi.bossPrefabName = string.Empty;
			}
			
			wi.enemiesKilled = 0;
			wi.bossKilled = false;
			
			waves.Add(wi);
			
			waveNumber++;
		}
	}
	
	/// <summary>
	/// The room is built once per component. Later calls, including from RetryButton through Init,
	/// return early, which is why RetryButton positions the player itself.
	/// </summary>
	private void SetSurvivalRoom(){
		if(survivalRoom != null) return;

        Debug.Log(gameObject.name);
		survivalRoom = Instantiate(roomPrefab);
		Transform spp = survivalRoom.transform.Find("EnemySpawn");
		// Spawn points follow the child order under EnemySpawn, which sets the round-robin order
		// used in Update.
		spawnPoints = new Transform[spp.childCount];
		for (int i = 0; i < spp.childCount; i++) {
			spawnPoints[i] = spp.GetChild(i);
		}
		
		bossSpawnPoint = survivalRoom.transform.Find("BossSpawnPoint");
		playerSpawnPoint = survivalRoom.transform.Find("PlayerSpawnPoint");
		PositionPlayer();
	}
	
	public void PositionPlayer(){
		if(playerSpawnPoint != null){
			player.transform.position = playerSpawnPoint.transform.position;
		}
	}
	
	private void SetEnemiesPrefabs (){
		enemiesPrefabs = new GameObject[currentWave.enemies.Count];
		
		for (int i = 0; i < currentWave.enemies.Count; i++) {			
			// Slot i matches currentWave.enemies[i], so the enemyType index passed to
			// ActivateEnemy selects both the prefab and the pool.
			enemiesPrefabs[i] = Resources.Load("Prefabs/"+currentWave.enemies[i].prefab, typeof(GameObject)) as GameObject;
		}
	}
	#endregion
	
	#region Enemies
	private void PreloadEnemies(){
		for (int i = 0; i < enemiesPrefabs.Length; i++) {
			GameObject[] poolEnemy = new GameObject[10];
			
			for (int j = 0; j < poolEnemy.Length; j++) {
				poolEnemy[j] = (GameObject)Instantiate(enemiesPrefabs[i]);
				poolEnemy[j].SetActive(false);
				// Instances stay inactive and are dropped far below the level until ActivateEnemy
				// places them.
				poolEnemy[j].transform.position = new Vector3(poolEnemy[j].transform.position.x, -10000 ,poolEnemy[j].transform.position.z);
			}
			enemiesPool.Add(poolEnemy);
		}
	}

	private void PreloadBoss () {
		if (!currentWave.bossPrefabName.Equals(string.Empty)) {
			bossPool = Instantiate(Resources.Load("Prefabs/" + currentWave.bossPrefabName)) as GameObject;
			bossPool.SendMessage("SetBoss", true);
			bossPool.SetActive(false);
		} else {
			bossPool = null;
		}
	}
	
	public void UnloadEnemies (){
		for (int i = 0; i < enemiesPool.Count; i++) {
			for (int j = 0; j < enemiesPool[i].Length; j++) {
				Destroy(enemiesPool[i][j].gameObject);
			}
		}
		enemiesPool.Clear();
	}
	public void UnloadBoss (){
		if(bossPool!=null){
			Destroy(bossPool.gameObject);
		}
		
	}

	/// <summary>
	/// Takes the first free slot in enemies (null or inactive), then the first inactive instance
	/// among the first 6 of that type's pool. Returns false when either search fails, which Update
	/// treats as a spawn to retry.
	/// </summary>
	private bool ActivateEnemy(Vector3 pos, int enemyType){
		GameObject enemyGO = null;
		
		for (int i = 0; i < enemies.Length; i++) {
			if(enemies[i] == null || enemies[i].activeSelf == false){
				for (int j = 0; j < 6; j++) {
					if (enemiesPool[enemyType][j].activeSelf == false) {
						enemyGO = enemiesPool[enemyType][j];
						break;
					}
				}
				
				if(enemyGO == null) {
					return false;
				}
				
				enemies[i] = enemyGO;	
				enemies[i].transform.position = pos;
				enemies[i].transform.position = new Vector3(enemies[i].transform.position.x, enemies[i].transform.position.y + 0.4f, enemies[i].transform.position.z);
				enemies[i].SetActive(true);
				enemies[i].SendMessage("Init");
				
				// The player's position in the enemy's local space gives the yaw to turn by: a
				// player at local (1, 0, 0) yields atan2(1, 0) = 90 degrees.
				Vector3 eulerVec = enemies[i].transform.InverseTransformPoint(player.transform.position);
				float angle = Mathf.Atan2(eulerVec.x, eulerVec.z) * 180 / Mathf.PI;  
				enemies[i].transform.Rotate(0, angle, 0);
				break;
			}
		}

		// Sent even when nothing spawned, so the player always holds the current slot array.
		player.SendMessage("EnemiesReceiver", enemies);
		
		return (enemyGO != null);
	}
	
	private bool ActivateBoss(Vector3 pos){
		GameObject bossGO = null;
		
		if(!bossPool.activeSelf){
			bossGO = bossPool;
		}
		
		if(bossGO == null) {
			return false;
		}
		
		bossGO.transform.position = pos;
		bossGO.transform.position = new Vector3(bossGO.transform.position.x, bossGO.transform.position.y + 0.4f, bossGO.transform.position.z);
		bossGO.SetActive(true);
		
		bossGO.SendMessage("Init");
		
		Vector3 eulerVec = bossGO.transform.InverseTransformPoint(player.transform.position);
		float angle = Mathf.Atan2(eulerVec.x, eulerVec.z) * 180 / Mathf.PI;  
		bossGO.transform.Rotate(0, angle, 0);
		
		Debug.Log("(ActivateEnemy) Boss activated: " + bossGO.name, bossGO.gameObject);

		player.SendMessage("BossReceiver", bossGO);
		
		return (bossGO != null);
	}
	
	/// <summary>
	/// Clears every slot holding this object and resends the array after each cleared slot.
	/// </summary>
	private void DeactivateEnemy(GameObject enemy){
		for (int i = 0; i < enemies.Length; i++) {
			if(enemies[i] == enemy){
				enemies[i] = null;
				player.SendMessage("EnemiesReceiver", enemies);
			}
		}
		
	}	
	#endregion
	
	#region Screens
	/// <summary>
	/// Pauses the game until PostWaveButton. Prizes above 0 get a plus prefix, so 50 shows as "+
	/// 50" and 0 as "0".
	/// </summary>
	private void ShowPostWaveScreen(){
		Time.timeScale = 0;
		PostWaveTitle.text = string.Format(Localization.Get("STR_WAVE_NUMBER_COMPLETED"), currentWave.waveNumber);
		PostWaveGold.text = (currentWave.goldPrize > 0 ? "+ " : string.Empty) + currentWave.goldPrize.ToString();
		PostWaveGem.text = (currentWave.gemPrize > 0 ? "+ " : string.Empty) + currentWave.gemPrize.ToString();
		
		
		PostWaveScreen.SetActive (true);
	}
	
	private void PostWaveButton(){
		PostWaveScreen.SetActive (false);
		Time.timeScale = 1f;
	}
	
	private void ShowEndSurvivalScreen(bool finished){
		Time.timeScale = 0;
		// Matches what was saved: the cleared final wave when the run is finished, or the wave
		// before the current one after a death.
		string waveReached = (currentWave.waveNumber + (finished ? 0 : -1)).ToString();
		
		if(finished){
			EndSurvivalTitle.text = Localization.Get("STR_WAVE_COMPLETED_ALL");
		} else {
			EndSurvivalTitle.text = string.Format(Localization.Get("STR_WAVE_REACHED"), waveReached);
		}
		
		//Stats
		EndSurvivalWave.text = (brokenRecords[0] ?  "[00bb00]" : string.Empty) + waveReached;
		EndSurvivalTime.text = (brokenRecords[1] ?  "[00bb00]" : string.Empty) + TimeToString(lastCompletedWaveTime);
		EndSurvivalScore.text = (brokenRecords[2] ? "[00bb00]" : string.Empty) +  totalEnemiesKilled.ToString();
		
		//Records
		EndSurvivalWaveRec.text = brokenRecords[0] ? "[00bb00]"+ Localization.Get("STR_NEW_RECORD") : currentBestWave.ToString();
		EndSurvivalTimeRec.text = brokenRecords[1] ? "[00bb00]"+ Localization.Get("STR_NEW_RECORD") : TimeToString(currentBestTime);
		EndSurvivalScoreRec.text = brokenRecords[2] ? "[00bb00]"+ Localization.Get("STR_NEW_RECORD") : currentHighscore.ToString();
		
		EndSurvivalGold.text = totalGoldAwarded.ToString();
		EndSurvivalGem.text = totalGemAwarded.ToString();
		
		if(reviveCost.currency == ItemCost.CURRENCY_TYPE.GOLD){
			reviveIcon.spriteName = "icon_coin";
		} else if(reviveCost.currency == ItemCost.CURRENCY_TYPE.GEM){
			reviveIcon.spriteName = "icon_gem";
		}
		reviveCostLabel.text = reviveCost.cost.ToString();
		reviveRemaining.text = "x " + remainingRevives.ToString();
		
		if (Constants.FREE_GOLDBUTTON) {
			EndSurvivalFreeGold.SetActive(false);
		}
		
		EndSurvivalScreen.SetActive (true);
		// The revive button is enabled only while revives remain.
		reviveBtnState.SetEnable(remainingRevives>0);
	}	
	#endregion
	
	#region Save / Load info...
	/// <summary>
	/// A new best wave stores that wave and its time outright and clears the score flag. Then, for
	/// a wave at least equal to the start-of-run best, a higher score or a shorter time is also
	/// saved. For example, with a best of wave 5 in 300 s, reaching wave 5 again in 250 s sets only
	/// the time record.
	/// </summary>
	private void SaveHighscore(int wave, int score, float time){
		if(currentBestWave < wave){
			PlayerPrefs.SetInt(Constants.SURVIVAL_BESTWAVE_KEY, wave);
			brokenRecords[0] = true;
			
			PlayerPrefs.SetInt(Constants.SURVIVAL_BESTTIME_KEY, (int)time);
			brokenRecords[1] = true;
			
			brokenRecords[2] = false;
		}
		
		if(currentBestWave <= wave){
			if(currentHighscore < score){
				PlayerPrefs.SetInt(Constants.SURVIVAL_HIGHSCORE_KEY, score);
				brokenRecords[2] = true;
			}
			
			if(currentBestTime > time){
				PlayerPrefs.SetInt(Constants.SURVIVAL_BESTTIME_KEY, (int)time);
				brokenRecords[1] = true;
			}
		}
	}	
	#endregion
	
	#region Buttons
	/// <summary>
	/// The Revive message is sent whether or not CheckCurrency succeeded. Only a successful check
	/// closes the screen, uses up a revive, restores previousState and unpauses.
	/// </summary>
	private void ReviveButton(){
		
		if(remainingRevives <= 0 ) { 
			return;
		}
		
		bool revived = Profile.CheckCurrency(reviveCost, false);
		player.SendMessage("Revive", reviveCost);
				
		if(revived){
			EndSurvivalScreen.SetActive(false);
			remainingRevives--;
			state = previousState;
			Time.timeScale = 1f;

			if (Constants.gameMode == Constants.GAME_MODE.SURVIVAL) {
				EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_SURVIVAL, Constants.ANALYTICS_ACT_SURVIVAL_REVIVED, null, remainingRevives, true);
			}

			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink,reviveCost.currency.ToString(), reviveCost.cost, "Survival", "Revive");
		}
	}

	/// <summary>
	/// Revives at zero cost, then rebuilds the run: PrepareSurvival resets the waves and counters
	/// before Init reads waves[currentWaveIndex].
	/// </summary>
	private void RetryButton(){
		EndSurvivalScreen.SetActive(false);
		player.SendMessage("Revive", new ItemCost(0, ItemCost.CURRENCY_TYPE.GOLD));
		string playhavenId;
		if (Constants.gameMode == Constants.GAME_MODE.SURVIVAL) {
			playhavenId = Constants.PLAYHAVEN_SURVIVAL;
		} else {
			playhavenId = Constants.PLAYHAVEN_TOURNAMENT;
		}
		Debug.Log ("Retry."+playhavenId);
		UnloadEnemies();
		UnloadBoss();
		PrepareSurvival();
		PositionPlayer();
		Time.timeScale = 1f;
		Init();
	}

	private void MainMenuButton(){
		globals.SendMessage("LoadMainMenu");
	}	
	#endregion
	
	#region Aux
	/// <summary>
	/// Truncates to whole seconds and shows only the minutes and seconds fields, so 75.9 gives
	/// 01:15.
	/// </summary>
	private string TimeToString(float time){
		TimeSpan t = TimeSpan.FromSeconds((long)time);
		return string.Format ("{0:D2}:{1:D2}", t.Minutes, t.Seconds );
	}
	#endregion
	
	/// <summary>
	/// Per-wave data built from a dungeon; enemiesTotal is the sum of all qt at build time and
	/// stays fixed while qt counts down.
	/// </summary>
	public class WaveInfo {
		public int waveNumber;
		public int goldPrize;
		public int gemPrize;
		
		public List<Enemy> enemies;
		
		public string bossPrefabName;
		
		public int enemiesTotal;
		public int enemiesKilled;
		public bool bossKilled;
		
		public class Enemy
		{
			public String prefab;
			public int qt;
			public int killedQt;
		}
	}
	
	/// <summary>
	/// Run phases in the order a wave normally passes through them; PlayerKilled enters DIED.
	/// </summary>
	public enum SURVIVAL_STATE{PREWAVE, ENEMIES, BOSS, POSTWAVE, DIED};
}
