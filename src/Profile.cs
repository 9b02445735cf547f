using UnityEngine;

/// <summary>
/// The player's wallet: gold, gems and forge materials, kept in PlayerPrefs.
/// </summary>
public static class Profile
{
	public const string PLAYERPREF_WEAPON = "CURRENT_WEAPON";
	private const string PLAYERPREF_GOLD = "GOLD";
	private const string PLAYERPREF_GEMS = "GEMS";
	private const string PLAYERPREF_MATERIAL = "MATERIAL_";

	public static int gold
	{
		get { return PlayerPrefs.GetInt(PLAYERPREF_GOLD, 0); }
	}

	public static int gems
	{
		get { return PlayerPrefs.GetInt(PLAYERPREF_GEMS, 0); }
	}

	/// <summary>
	/// Material counts, indexed by ItemForgeCost.UPGRADE_MATERIAL.
	/// </summary>
	public static int[] material
	{
		get
		{
			int[] amounts = new int[System.Enum.GetValues(typeof(ItemForgeCost.UPGRADE_MATERIAL)).Length];
			for (int i = 0; i < amounts.Length; i++) {
				amounts[i] = PlayerPrefs.GetInt(PLAYERPREF_MATERIAL + i, 0);
			}
			return amounts;
		}
	}

	public static int currentWeapon
	{
		get { return PlayerPrefs.GetInt(PLAYERPREF_WEAPON, 0); }
		set { PlayerPrefs.SetInt(PLAYERPREF_WEAPON, value); }
	}

	public static void AddGold(int amount, bool autoSave = false)
	{
		PlayerPrefs.SetInt(PLAYERPREF_GOLD, gold + amount);
		if (autoSave) PlayerPrefs.Save();
	}

	public static void AddGem(int amount, bool autoSave = false)
	{
		PlayerPrefs.SetInt(PLAYERPREF_GEMS, gems + amount);
		if (autoSave) PlayerPrefs.Save();
	}

	public static void AddMaterial(ItemForgeCost.UPGRADE_MATERIAL type, int amount)
	{
		PlayerPrefs.SetInt(PLAYERPREF_MATERIAL + (int)type, material[(int)type] + amount);
	}

	public static void SaveMaterial()
	{
		PlayerPrefs.Save();
	}

	/// <summary>
	/// True when the player has the cost; with charge, it is taken.
	/// </summary>
	public static bool CheckCurrency(ItemCost cost, bool charge)
	{
		int have = cost.currency == ItemCost.CURRENCY_TYPE.GEM ? gems : gold;
		if (have < cost.cost) return false;

		if (charge) {
			if (cost.currency == ItemCost.CURRENCY_TYPE.GEM) AddGem(-cost.cost, true);
			else AddGold(-cost.cost, true);
		}
		return true;
	}

	public static bool Charge(ItemCost cost)
	{
		return CheckCurrency(cost, true);
	}

	/// <summary>
	/// Takes the forge's currency and material together, or nothing when either is short.
	/// </summary>
	public static bool Charge(ItemForgeCost cost)
	{
		if (material[(int)cost.material] < cost.materialCost) return false;
		if (!CheckCurrency(new ItemCost(cost.currencyCost, cost.currency), true)) return false;

		AddMaterial(cost.material, -cost.materialCost);
		SaveMaterial();
		return true;
	}
}
