using System;
using UnityEngine;
using Melmera;

public static class utils
{
	/// <summary>
	/// True once a day: when today differs from the last day saved, which then becomes today.
	/// </summary>
	public static bool CheckForTomorrow()
	{
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		if (PlayerPrefs.GetString(TimeU.PP_LASTDATE_KEY, string.Empty) == today) return false;

		PlayerPrefs.SetString(TimeU.PP_LASTDATE_KEY, today);
		PlayerPrefs.Save();
		return true;
	}
}
