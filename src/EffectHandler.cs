using UnityEngine;
using UnityEngine.UI;

public class EffectHandler : MonoBehaviour
{
    public Text coinText;

    /// <summary>
    /// The balance is shown every frame, so it follows every change of "Coint", a purchase's too.
    /// </summary>
    void Update()
    {
        coinText.text = AppUtils.GetCoins() + string.Empty;
    }

    public void ShowEffect(int coins)
    {
        AppUtils.SetCoins(AppUtils.GetCoins() + coins, (bool success) =>
        {
            Debug.Log("Coins " + AppUtils.GetCoins() + (success ? " saved" : " not sent"));
        });
    }
}
