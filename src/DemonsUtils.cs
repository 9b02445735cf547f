public static class DemonsUtils
{
	/// <summary>
	/// The number an item ID ends with ("potion_hp_02" is 2), or 0 when it ends with none.
	/// </summary>
	public static int GetItemIndex(string itemID)
	{
		int start = itemID.Length;
		while (start > 0 && char.IsDigit(itemID[start - 1])) start--;
		return start == itemID.Length ? 0 : int.Parse(itemID.Substring(start));
	}
}
