using UnityEngine;

/// <summary>
/// Counters the achievements are measured by, kept in PlayerPrefs.
/// </summary>
public class AchievementsManager
{
	public static readonly AchievementsManager instance = new AchievementsManager();

	public void AddToKey(string key, int amount, bool save, bool report)
	{
		PlayerPrefs.SetInt("ACHIEVEMENT_" + key, PlayerPrefs.GetInt("ACHIEVEMENT_" + key, 0) + amount);
		if (save) PlayerPrefs.Save();
	}
}
