/*
 * One cell in a fidget scroll list. ScrollCellIndex binds the cell to a fidget from either the
 * unpurchased or the purchased groups in Define. PurchaseFidget buys that fidget with coins, and
 * OnSelectFidget makes it the active fidget. After a confirm dialog, buying subtracts the price,
 * saves the new total through AppUtils and, on success, animates the cell away. It then moves the
 * fidget from fidgetGroups to purchasedFidgetGroups and refreshes the category list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;


public class FidgetItem : MonoBehaviour
{
    public Text priceText;
    public Button purchaseButton;
    public Image fidgetThumb;

    private Fidget fidget;
    /// <summary>
    /// canSelect mirrors whether the bound fidget is owned. canPurchase blocks a second purchase
    /// while one is still pending.
    /// </summary>
    private bool canSelect;
    private bool canPurchase = true;
    private int currentIndex;


    public void OnSelectFidget() {
        if(fidget == null || !canSelect) {
            return;
        }
        Resources.UnloadUnusedAssets();
        // Sound clips are shared across types: type_id % 9 picks one of nine clips, so type_id 10
        // uses spin_1.
        FidgetUIHolder.Instance.FidgetAudio.clip = Resources.Load<AudioClip>("SoundManager/Sounds/spin_" + fidget.type_id % 9);
        FidgetUIHolder.Instance.FidgetImage.sprite = Resources.Load<Sprite>("Fidget/" + fidget.category_id + "/" + fidget.type_id);
        // Stores the same category/type path that was used to load the sprite.
        PlayerPrefs.SetString("FidgetVer1.0", fidget.category_id + "/" + fidget.type_id);
    }

    public void PurchaseFidget() {
        if(fidget.purchased || !canPurchase) {
            UIDialog.Instance.ShowNotificationDialog(delegate {
            }, null, "Something went wrong! Try again!");
            return;
        }
        int price = fidget.price;
        int coints = AppUtils.GetCoins();
        if(coints < price) {
            UIDialog.Instance.ShowNotificationDialog(delegate {
            }, delegate {
            }, UIDialog.DIALOG.NOT_ENOUGH_COIN);
        } else {
            UIDialog.Instance.ShowNotificationDialog(delegate {
                // This runs only when the player confirms. The reduced total stays local until
                // SetCoins reports back.
                coints -= price;
                canPurchase = false;
                Loom.QueueOnMainThread(() => {
                    UIDialog.Instance.ShowLoading();

                });
                // The ownership key is category_id followed directly by type_id, so category 2,
                // type 5 gives 25.
                AppUtils.SetOwnSpinners(fidget.category_id + string.Empty + fidget.type_id);
                AppUtils.SetCoins(coints, delegate (bool s) {
                    Loom.QueueOnMainThread(() => {
                        UIDialog.Instance.HideLoading();
                    });
                    if(s) {
                        Loom.QueueOnMainThread(() => {
                            LeanTween.rotateAround(gameObject, Vector3.forward, 360f, 0.5f).setOnComplete(() => {
                                LeanTween.rotateAround(this.gameObject, Vector3.forward, 360f, 0.5f);
                                LeanTween.scale(this.gameObject, Vector3.zero, 0.5f).setOnComplete(() => {
                                    gameObject.transform.localScale = Vector3.one;
                                    gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
                                    priceText.gameObject.transform.parent.gameObject.SetActive(false);
                                    purchaseButton.gameObject.SetActive(false);
                                    canSelect = true;
                                    fidget.purchased = true;
                                    // currentIndex must still point at this fidget in
                                    // fidgetGroups. The fidget is then removed from there and
                                    // RefreshItem rebuilds the list, so later items shift down by
                                    // one.
                                    Define.fidgetGroups.ElementAt(fidget.category_id).ElementAt(currentIndex).purchased = true;
                                    Define.purchasedFidgetGroups.ElementAt(fidget.category_id).Add(Define.fidgetGroups.ElementAt(fidget.category_id).ElementAt(currentIndex));
                                    Define.fidgetGroups.ElementAt(fidget.category_id).RemoveAt(currentIndex);
                                    Define.cateHandler.RefreshItem();
                                    canPurchase = true;
                                });
                            });
                        });
                    } else {
                        // canPurchase is reset so the player can try again.
                        canSelect = false;
                        canPurchase = true;
                        UIDialog.Instance.ShowNotificationDialog(delegate {
                        }, null, "Something went wrong! Try again!");
                    }
                });
            }, delegate {
            }, UIDialog.DIALOG.PURCHASE_CONFIRM);
        }
    }

    private void ScrollCellIndex(int idx) {
        if(Define.fidgetGroups == null || Define.purchasedFidgetGroups == null) {
            return;
        }
        currentIndex = idx;
        // The grandparent's name selects the list. A name of 20 or more reads fidgetGroups at name
        // - 20, and 10 to 19 reads purchasedFidgetGroups at name - 10, so 21 shows item idx of
        // unpurchased group 1. Lower values leave the cell unchanged, and the name must parse as
        // an int.
        int type = int.Parse(transform.parent.parent.name);
        if(type >= 20) {
            type -= 20;
            Fidget fidget = Define.fidgetGroups.ElementAt(type).ElementAt(idx);
            this.fidget = fidget;
            priceText.text = fidget.price + string.Empty;
            canSelect = fidget.purchased;
            priceText.gameObject.transform.parent.gameObject.SetActive(!fidget.purchased);
            purchaseButton.gameObject.SetActive(!fidget.purchased);
            fidgetThumb.sprite = Resources.Load<Sprite>("FidgetThumb/" + fidget.category_id + "/" + fidget.type_id);
        } else if(type >= 10) {
            type -= 10;
            Fidget fidget = Define.purchasedFidgetGroups.ElementAt(type).ElementAt(idx);
            this.fidget = fidget;
            priceText.text = fidget.price + string.Empty;
            canSelect = fidget.purchased;
            priceText.gameObject.transform.parent.gameObject.SetActive(!fidget.purchased);
            purchaseButton.gameObject.SetActive(!fidget.purchased);
            fidgetThumb.sprite = Resources.Load<Sprite>("FidgetThumb/" + fidget.category_id + "/" + fidget.type_id);
        }
    }
}
