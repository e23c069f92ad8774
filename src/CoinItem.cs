/*
 * Maps a shop button's integer index to a store product, asks Purchaser to buy it, and plays the
 * coin effect with the amount tied to that product when the purchase succeeds. BuyCoin hands
 * OnPurchaseCallback to Purchaser. Purchaser later reports the product id, the product's enum
 * value as an int, and whether the purchase succeeded.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinItem : MonoBehaviour
{
    /// <summary>
    /// Indexes 1 to 7 select COIN2 to COIN8. Index 0 and any other value keep the default COIN1, so
    /// an out-of-range index still buys the first pack.
    /// </summary>
    public void BuyCoin(int type) {
        Debug.Log(type);
        Purchaser.STORE_ID id = Purchaser.STORE_ID.COIN1;
        if(type == 1) {
            id = Purchaser.STORE_ID.COIN2;
        } else if(type == 2) {
            id = Purchaser.STORE_ID.COIN3;
        } else if(type == 3) {
            id = Purchaser.STORE_ID.COIN4;
        } else if(type == 4) {
            id = Purchaser.STORE_ID.COIN5;
        } else if(type == 5) {
            id = Purchaser.STORE_ID.COIN6;
        } else if(type == 6) {
            id = Purchaser.STORE_ID.COIN7;
        } else if(type == 7) {
            id = Purchaser.STORE_ID.COIN8;
        }
        Purchaser.Instance.BuyCoin(id, OnPurchaseCallback);
    }

    private void OnPurchaseCallback(string id, int type, bool success) {
        if(success) {
            Debug.Log("Purchase success " + id + " " + type);
            // The int is cast back to STORE_ID, so it must hold the enum value. A value outside
            // COIN1 to COIN8 matches no case and shows no effect. Amounts rise from 3000 for COIN1
            // to 1000000 for COIN8.
            switch((Purchaser.STORE_ID)type) {
                case Purchaser.STORE_ID.COIN1:
                FidgetUIHolder.Instance.Effect.ShowEffect(3000);
                break;
                case Purchaser.STORE_ID.COIN2:
                FidgetUIHolder.Instance.Effect.ShowEffect(8000);
                break;
                case Purchaser.STORE_ID.COIN3:
                FidgetUIHolder.Instance.Effect.ShowEffect(20000);
                break;
                case Purchaser.STORE_ID.COIN4:
                FidgetUIHolder.Instance.Effect.ShowEffect(50000);
                break;
                case Purchaser.STORE_ID.COIN5:
                FidgetUIHolder.Instance.Effect.ShowEffect(100000);
                break;
                case Purchaser.STORE_ID.COIN6:
                FidgetUIHolder.Instance.Effect.ShowEffect(200000);
                break;
                case Purchaser.STORE_ID.COIN7:
                FidgetUIHolder.Instance.Effect.ShowEffect(500000);
                break;
                case Purchaser.STORE_ID.COIN8:
                FidgetUIHolder.Instance.Effect.ShowEffect(1000000);
                break;
            }
        } else {
            Debug.Log("Purchase failed " + id + " " + type);
        }
    }
}
