using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite names of the item icons by item ID, read from the "IconDictionary" data file: one
/// "kind,id,sprite" a line, kind being weapon, armor, consumable or material.
/// </summary>
public static class IconDictionary
{
	public static Dictionary<string, string> weaponID_IconsDct = new Dictionary<string, string>();
	public static Dictionary<string, string> armorID_IconsDct = new Dictionary<string, string>();
	public static Dictionary<string, string> consumableID_IconsDct = new Dictionary<string, string>();
	public static Dictionary<ItemForgeCost.UPGRADE_MATERIAL, string> material_IconsDct = new Dictionary<ItemForgeCost.UPGRADE_MATERIAL, string>();

	static IconDictionary()
	{
		TextAsset data = Resources.Load<TextAsset>("IconDictionary");
		foreach (string line in data.text.Split('\n')) {
			string[] fields = line.Trim().Split(',');
			if (fields.Length != 3) continue;

			switch (fields[0]) {
			case "weapon": weaponID_IconsDct[fields[1]] = fields[2]; break;
			case "armor": armorID_IconsDct[fields[1]] = fields[2]; break;
			case "consumable": consumableID_IconsDct[fields[1]] = fields[2]; break;
			case "material":
				material_IconsDct[(ItemForgeCost.UPGRADE_MATERIAL)System.Enum.Parse(typeof(ItemForgeCost.UPGRADE_MATERIAL), fields[1])] = fields[2];
				break;
			}
		}
	}
}
