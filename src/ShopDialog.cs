/*
 * Opens the shop panel with a 0.2 s scale-in, ignoring the call if the panel is already open, and
 * closes it instantly. While the shop is shown, the fidget's rotation gesture is removed, unless
 * the settings panel is showing.
 */
using UnityEngine;

public class ShopDialog : MonoBehaviour
{
    public void ShowShop() {
        if(gameObject.activeSelf) {
            return;
        }
        gameObject.transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        LeanTween.scale(gameObject, Vector3.one, 0.2f);
    }

    public void HideShop() {
        gameObject.SetActive(false);
    }

    private void OnEnable() {
        if(!FidgetUIHolder.Instance.Setting.IsSettingShow()) {
            FidgetUIHolder.Instance.Fidget.RemoveRotationGesture();
        }
    }

    private void OnDisable() {
        if(!FidgetUIHolder.Instance.Setting.IsSettingShow()) {
            FidgetUIHolder.Instance.Fidget.AddRotationGesture();
        }
    }
}
