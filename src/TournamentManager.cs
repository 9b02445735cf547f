using UnityEngine;

/// <summary>
/// Ends a tournament run on its end screen.
/// </summary>
public class TournamentManager : MonoBehaviour
{
	public GameObject tournamentEndScreen;

	public void TournamentEnd()
	{
		Time.timeScale = 0f;
		tournamentEndScreen.SetActive(true);
	}
}
