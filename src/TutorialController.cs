using UnityEngine;

/// <summary>
/// Shows each tutorial step once, and takes back the items lent for the tutorial.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public static TutorialController instance;

	public GameObject tutorialPanel;
	public UILabel tutorialLabel;
	public StoreItem[] tutorialItems = new StoreItem[0];

	void Awake()
	{
		instance = this;
	}

	void ShowTutorial(int step)
	{
		string key = "TUTORIAL_" + step;
		if (PlayerPrefs.GetInt(key, 0) == 1) return;

		PlayerPrefs.SetInt(key, 1);
		tutorialLabel.text = Localization.Get("STR_TUTORIAL_" + step);
		tutorialPanel.SetActive(true);
	}

	public void UnequipTutorialItems()
	{
		for (int i = 0; i < tutorialItems.Length; i++) {
			tutorialItems[i].UnEquipItem(true);
		}
		Constants.tutorialItemEquiped = false;
	}
}
