// Stand-in for the app store's billing service (not rebuilt): it knows no prices and answers every
// purchase unpaid. Only a test's own call completes a purchase that was asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
    static readonly Dictionary<string, Action<string>> pending = new Dictionary<string, Action<string>>();

    public static string GetPrice(string productId) { return string.Empty; }

    public static void Purchase(string productId, Action<string> onPaid)
    {
        pending[productId] = onPaid;
        Debug.LogWarning("Billing: purchase of " + productId + " not paid");
    }

    /// <summary>For a test only: the store reports the asked-for purchase paid.</summary>
    public static void CompletePurchaseForTest(string productId)
    {
        Action<string> onPaid;
        if (pending.Remove(productId, out onPaid)) onPaid(productId);
    }
}
