using System;
using UnityEngine;

/// <summary>
/// Buys the store's products through the billing service; the product id is the STORE_ID's name.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public enum STORE_ID { COIN1, COIN2, COIN3, COIN4, COIN5, COIN6, COIN7, COIN8, REMOVE_ADS }

    private static Purchaser instance;
    public static Purchaser Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// onComplete gets the product id, the STORE_ID as an int, and whether it was paid.
    /// </summary>
    public void BuyCoin(STORE_ID id, Action<string, int, bool> onComplete)
    {
        string productId = id.ToString().ToLower();
        Billing.Buy(productId, (bool success) =>
        {
            onComplete(productId, (int)id, success);
        });
    }

    public void BuyRemoveAds()
    {
        Billing.Buy(STORE_ID.REMOVE_ADS.ToString().ToLower(), (bool success) =>
        {
            if (success)
            {
                PlayerPrefs.SetInt("RemoveAds", 1);
                if (Define.currentUser != null)
                {
                    RequestClient.Instance.RemoveAds(null);
                }
            }
        });
    }
}
