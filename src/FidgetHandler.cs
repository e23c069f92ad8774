using UnityEngine;

/// <summary>
/// The spinner. While spin input is on, the rotation gesture turns the spinner image and counts the
/// whole turns; when the gesture ends, they are added to "TotalSpin" and shown on the reward panel.
/// </summary>
public class FidgetHandler : MonoBehaviour
{
    public CollectHandler collect;
    public int mode;

    private bool canRotate;
    private float angle;
    private int spinCount;

    void Start()
    {
        AddRotationGesture();
        // SplashHandler leaves the offline reward in "CoinReward"; it is shown once.
        int coinReward = PlayerPrefs.GetInt("CoinReward", 0);
        if (coinReward > 0)
        {
            PlayerPrefs.DeleteKey("CoinReward");
            collect.ShowOffLineReward(coinReward);
        }
    }

    public void AddRotationGesture()
    {
        canRotate = true;
    }

    public void RemoveRotationGesture()
    {
        canRotate = false;
    }

    /// <summary>
    /// The rotation gesture's callback while it turns, with the degrees turned since the last call.
    /// </summary>
    public void OnRotationGesture(float degrees)
    {
        if (!canRotate)
        {
            return;
        }
        angle += degrees;
        spinCount = (int)(Mathf.Abs(angle) / 360f);
        FidgetUIHolder.Instance.FidgetImage.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

    public void OnRotationGestureEnded()
    {
        if (!canRotate || spinCount == 0)
        {
            return;
        }
        PlayerPrefs.SetInt("TotalSpin", PlayerPrefs.GetInt("TotalSpin", 0) + spinCount);
        collect.ShowReward(spinCount, mode);
    }

    public void Restart()
    {
        angle = 0;
        spinCount = 0;
        FidgetUIHolder.Instance.FidgetImage.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }

    public void ShowNoVideoDialog()
    {
        UIDialog.Instance.ShowNotificationDialog(() =>
        {
        }, null, UIDialog.DIALOG.NO_VIDEO);
    }
}
