// Stand-in for the billing service (in-app purchases, not rebuilt): it has no store, so prices are
// unknown and every purchase answers unpaid. Only a test's own call completes a purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAP
{
    public static IAP instance { get; } = new IAP();

    public string[] productsGoldRegular = { "gold_pack_1", "gold_pack_2", "gold_pack_3", "gold_pack_4", "gold_pack_5" };
    public string[] productsGemRegular = { "gem_pack_1", "gem_pack_2", "gem_pack_3", "gem_pack_4", "gem_pack_5" };
    public string starterPackProduct = "starter_pack";
    public int goldAmount;
    public int gemAmount;

    /// <summary>Raised with the product id when a purchase is paid.</summary>
    public event Action<string> onPurchased;

    /// <summary>The purchases asked for, in order.</summary>
    public readonly List<string> Requested = new List<string>();

    /// <summary>No store answers here, so there is no price.</summary>
    public static string GetPrice(string productId) { return string.Empty; }

    public void BuyProduct(string productId)
    {
        Requested.Add(productId);
        Debug.LogWarning("IAP: purchase of " + productId + " not paid");
    }

    /// <summary>For a test only: completes a paid purchase of the product.</summary>
    public void CompletePurchaseForTest(string productId)
    {
        if (onPurchased != null) onPurchased(productId);
    }
}
