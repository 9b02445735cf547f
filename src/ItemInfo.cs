/// <summary>
/// The item the store hands the player: its index in the player's weapon or armor arrays.
/// </summary>
[System.Serializable]
public class ItemInfo
{
	public int itemIndex;
}
