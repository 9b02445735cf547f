/*
 * Holds the game's fixed values: limits for items, fights and survival, store button states, pack
 * sizes, and the key and event strings other code looks up. Three statics are settings that code
 * can change at run time, with the game mode starting as STORY.
 */
using UnityEngine;

/// <summary>
/// The game's fixed values and its few global settings.
/// </summary>
public static class Constants
{
	public enum GAME_MODE
	{
		STORY,
		SURVIVAL,
		TOURNAMENT_QUICK,
		TOURNAMENT_HARD
	}

	public enum IAP_VERSIONS
	{
		Regular,
		Cheat,
		REMOVE_ADS
	}

	/// <summary>
	/// Mutable, unlike the constants around it, so every reader sees whatever was last assigned.
	/// </summary>
	public static GAME_MODE gameMode = GAME_MODE.STORY;
	public static IAP_VERSIONS IAP_VERSION = IAP_VERSIONS.Regular;
	public static bool tutorialItemEquiped = false;

	// Items
	public const int MAX_ITEM_LEVEL = 5;
	/// <summary>
	/// ItemForge sizes its stat-row arrays by this and fills one row per child of its stats grid.
	/// </summary>
	public const int MAX_ITEM_STATS_TO_SHOW_ON_FORGE = 3;
	/// <summary>
	/// Width over height of a 3:4 screen: 3 / 4 = 0.75.
	/// </summary>
	public const float ASPECT_RATIO_3_4 = 0.75f;

	// Store button states (StoreItem.BuyButtonUnlocked)
	public const int STORE_STATE_LOCKED = 0;
	public const int STORE_STATE_AVAILABLE = 1;
	public const int STORE_STATE_OWNED = 2;
	public const int STORE_STATE_EQUIPPED = 3;
	// Button text by StoreItem.State: Available, Owned, Equipped, Locked.
	public static readonly string[] STORE_ITEM_BUTTON = { "BUY", "EQUIP", "EQUIPPED", "" };

	// Gold and gem packs, by IAP index
	public static readonly int[] IAP_GOLD_PACK_VALUE = { 1000, 2500, 6000, 15000, 40000 };
	/// <summary>
	/// Five entries, one per pack; index i is also the position of the gem product in
	/// IAP.productsGemRegular.
	/// </summary>
	public static readonly int[] IAP_GEM_PACK_VALUE = { 20, 50, 120, 300, 800 };

	// Fights
	public const int MAX_ENEMIES_ON_SCREEN = 10;

	// Survival
	public const int SurvivalReqStars = 9;
	public const int SURVIVAL_MODE_WORLD_INDEX = 2;
	public const int SURVIVAL_STARTING_WAVE = 0;
	public const int TOURNAMENT_STARTING_WAVE = 1;
	/// <summary>
	/// Same cap as MAX_ENEMIES_ON_SCREEN.
	/// </summary>
	public const int SURVIVAL_MAX_ENEMIES = 10;
	public const int SURVIVAL_MAX_REVIVES = 3;
	public const bool FREE_GOLDBUTTON = false;
	public const string SURVIVAL_BESTWAVE_KEY = "SURVIVAL_BESTWAVE";
	public const string SURVIVAL_BESTTIME_KEY = "SURVIVAL_BESTTIME";
	public const string SURVIVAL_HIGHSCORE_KEY = "SURVIVAL_HIGHSCORE";

	// Ads placements
	public const string PLAYHAVEN_SURVIVAL = "survival_end";
	public const string PLAYHAVEN_TOURNAMENT = "tournament_end";

	// Analytics
	public const string ANALYTICS_CAT_BUY = "Buy";
	public const string ANALYTICS_CAT_UPGRADE = "Upgrade";
	/// <summary>
	/// Sent by ItemForge, with the item ID and level, after a gold or gem upgrade attempt.
	/// </summary>
	public const string ANALYTICS_ACT_UPGRADE_GOLD = "UpgradeGold";
	public const string ANALYTICS_ACT_UPGRADE_GEMS = "UpgradeGems";
	public const string ANALYTICS_CAT_LEVEL = "Level";
	public const string ANALYTICS_ACT_LEVEL_CHOSEN = "LevelChosen";
	public const string ANALYTICS_CAT_SURVIVAL = "Survival";
	public const string ANALYTICS_ACT_SURVIVAL_STARTED = "SurvivalStarted";
	public const string ANALYTICS_ACT_SURVIVAL_COMPLETED = "SurvivalCompleted";
	public const string ANALYTICS_ACT_SURVIVAL_REVIVED = "SurvivalRevived";
	public const string FLURRY_IAP_CLICK = "IAP_CLICK";
	public const string FLURRY_PURCHASE = "PURCHASE";

	public const bool QUESTS_DEBUG = false;

	// Placeholder store address of the app.
	public const string URL_IOS = "https://example.com/app";
}
