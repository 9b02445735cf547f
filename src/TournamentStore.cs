using UnityEngine;

/// <summary>
/// The tournament's store panel: one tab shown at a time.
/// </summary>
public class TournamentStore : MonoBehaviour
{
	public enum TOURNAMENT_STORE_TABS
	{
		Rewards,
		Items
	}

	// One panel per tab, in TOURNAMENT_STORE_TABS order.
	public GameObject[] tabs = new GameObject[0];

	public void Init()
	{
		for (int i = 0; i < tabs.Length; i++) {
			tabs[i].SetActive(false);
		}
	}

	public void ShowTournamentStoreTab(TOURNAMENT_STORE_TABS tab)
	{
		for (int i = 0; i < tabs.Length; i++) {
			tabs[i].SetActive(i == (int)tab);
		}
	}
}
