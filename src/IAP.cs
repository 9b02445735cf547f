using System;
using UnityEngine;

/// <summary>
/// The game's purchase manager: its products, and the crediting of what the store reports paid.
/// </summary>
public class IAP
{
	public static readonly IAP instance = new IAP();

	public string[] productsGoldRegular = { "gold_pack_1", "gold_pack_2", "gold_pack_3", "gold_pack_4", "gold_pack_5" };
	public string[] productsGemRegular = { "gem_pack_1", "gem_pack_2", "gem_pack_3", "gem_pack_4", "gem_pack_5" };
	public string starterPackProduct = "starter_pack";

	// The amounts of the pack being bought, set by its store card.
	public int goldAmount;
	public int gemAmount;

	/// <summary>
	/// Raised with the product id once a purchase is paid and credited.
	/// </summary>
	public event Action<string> onPurchased;

	public static string GetPrice(string productId)
	{
		return BillingStore.GetPrice(productId);
	}

	public void BuyProduct(string productId)
	{
		BillingStore.Purchase(productId, OnPaid);
	}

	void OnPaid(string productId)
	{
		if (productId == starterPackProduct) {
			PlayerPrefs.SetInt("iap_starterPackBought", 1);
			PlayerPrefs.Save();
		} else if (Array.IndexOf(productsGoldRegular, productId) >= 0) {
			Profile.AddGold(goldAmount, true);
		} else if (Array.IndexOf(productsGemRegular, productId) >= 0) {
			Profile.AddGem(gemAmount, true);
		}

		if (onPurchased != null) {
			onPurchased(productId);
		}
	}
}
