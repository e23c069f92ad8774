// Stand-in for the app store's billing that Purchaser buys through. It answers unpaid; only a test
// sets Paid to make it pay.
using System;
using UnityEngine;

public static class Billing
{
    public static bool Paid;

    public static void Buy(string productId, Action<bool> onComplete)
    {
        Debug.Log("Billing " + productId + (Paid ? ": paid" : ": unpaid"));
        onComplete(Paid);
    }
}
