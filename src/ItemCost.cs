using UnityEngine;

[System.Serializable]
public class ItemCost
{
	public enum CURRENCY_TYPE
	{
		GOLD,
		GEM
	}

	public int cost;
	public CURRENCY_TYPE currency;

	public ItemCost(int cost, CURRENCY_TYPE currency)
	{
		this.cost = cost;
		this.currency = currency;
	}
}

/// <summary>
/// What one forge upgrade costs with the chosen currency, and its chance of success (0 to 100).
/// </summary>
[System.Serializable]
public class ItemForgeCost
{
	public enum UPGRADE_MATERIAL
	{
		FIRE,
		EARTH,
		WATER
	}

	public ItemCost.CURRENCY_TYPE currency;
	public int currencyCost;
	public UPGRADE_MATERIAL material;
	public int materialCost;
	public float successChance;

	public static string UpgradeMaterialName(UPGRADE_MATERIAL material)
	{
		return Localization.Get("STR_MATERIAL_" + material);
	}
}

/// <summary>
/// One level's forge costs as set in the editor: a gold and a gem price, each with its chance.
/// </summary>
[System.Serializable]
public class ItemForgeCostEditor
{
	public int goldCost;
	public float goldSuccessChance;
	public int gemCost;
	public float gemSuccessChance;
	public ItemForgeCost.UPGRADE_MATERIAL material;
	public int materialCost;

	public ItemForgeCost TransformToItemForgeCost(ItemCost.CURRENCY_TYPE currency)
	{
		ItemForgeCost forgeCost = new ItemForgeCost();
		forgeCost.currency = currency;
		forgeCost.currencyCost = currency == ItemCost.CURRENCY_TYPE.GEM ? gemCost : goldCost;
		forgeCost.successChance = currency == ItemCost.CURRENCY_TYPE.GEM ? gemSuccessChance : goldSuccessChance;
		forgeCost.material = material;
		forgeCost.materialCost = materialCost;
		return forgeCost;
	}
}

public enum UPGRADE_RETURN
{
	UNAVAIABLE,
	FAILED_BY_CHARGE,
	FAILED_BY_RANDOM,
	SUCCESS
}
