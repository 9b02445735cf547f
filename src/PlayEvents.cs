using UnityEngine;

/// <summary>
/// Counts what the player does with each item, in PlayerPrefs.
/// </summary>
public static class PlayEvents
{
	public enum ITEM_EVENT_TYPE
	{
		BUY,
		EQUIP,
		UPGRADE_SUCCESS,
		NO_GOLD_AVAIABLE,
		UPGRADE_FAILED
	}

	public static string ItemEventKey(int itemType, int itemIndex, ushort eventType)
	{
		return "ITEM_EVENT_" + itemType + "_" + itemIndex + "_" + eventType;
	}

	public static void IncrementItemEvent(int itemType, int itemIndex, ushort eventType, int amount)
	{
		string key = ItemEventKey(itemType, itemIndex, eventType);
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + amount);
	}
}
