/*
 * Receives messages by name and acts on the UI panels and labels wired to it. It passes dungeon
 * and forge requests on, and keeps the projectile target in a static that Start fills.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shared names and targets, and the receiver of the messages the game sends to the
/// "_Main Camera" object.
/// </summary>
public class Globals : MonoBehaviour
{
	public const string ANIM_IDLE = "idle";
	public const string ANIM_WALK = "walk";
	public const string ANIM_RUN = "run";
	public const string ANIM_ATTACK1 = "attack1";
	public const string ANIM_ATTACK2 = "attack2";
	public const string ANIM_ATTACK3 = "attack3";
	public const string ANIM_ATTACK4 = "attack4";

	public const string MAIN_MENU_SCENE = "MainMenu";

	// What the projectiles aim at.
	public static GameObject arrowTarget;

	public ItemForge forge;
	public GameObject itemSlotsPanel;
	public GameObject storePanel;
	public UILabel goldLabel;
	public UILabel gemLabel;
	public UILabel overlayLabel;

	void Start()
	{
		// Found by name once at start; stays null if no such object exists.
		arrowTarget = GameObject.Find("SkillEffectTarget");
	}

	void ShowForge(GameObject item)
	{
		// Activated before Init is sent, so the forge's Awake has already gathered its stat rows.
		forge.gameObject.SetActive(true);
		forge.SendMessage("Init", item);
	}

	void ShowItemSlots(bool show)
	{
		itemSlotsPanel.SetActive(show);
	}

	void UpdateGoldUI()
	{
		goldLabel.text = Profile.gold.ToString();
		gemLabel.text = Profile.gems.ToString();
	}

	void ShowOverlayTextReceiver(string text)
	{
		overlayLabel.text = text;
		overlayLabel.gameObject.SetActive(true);
	}

	void LoadMainMenu()
	{
		// Time scale is reset because the forge's success feedback leaves it at 0.
		Time.timeScale = 1f;
		SceneManager.LoadScene(MAIN_MENU_SCENE);
	}

	void DungeonSetEnemiesPrefabs()
	{
		DungeonManager.instance.SetEnemiesPrefabs();
	}

	void ShowStore(GameObject button)
	{
		storePanel.SetActive(true);
	}
}
