/*
 * Runs the end-of-round reward panel. It turns a spin count into a coin reward and an ad
 * multiplier, animates the panel in, and pays either the plain reward or, after a rewarded ad, the
 * multiplied one. The fidget's rotation gesture is removed while the panel is enabled and restored
 * when it is disabled. Every third ShowReward arms an interstitial ad. Sharing captures the screen
 * to a PNG, writes it through Loom off the main thread, then opens an Android share chooser back
 * on the main thread.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CollectHandler : MonoBehaviour
{
    public Button shareButton;
    public Button collectButton;
    public Button collectXButton;
    public Text spin;
    public Text reward;
    public Text collectXText;
    public Text title;

    private int spinCount;
    private int normalSpinCount;
    private int mode;

    private int collectCount;
    private bool canShowAds;
    /// <summary>
    /// This is the multiplier used by the ad-backed collect. A value of 0 means the base reward was
    /// 0, and the ad collect then pays a flat 50 instead.
    /// </summary>
    private int multi;

    private bool offlineRewardCoins;

    private void Update() {
        // canShowAds stays true until ChooseInterstitialToShow returns true, so a failed attempt
        // is retried every frame while this panel is active and ads are not removed.
        if(canShowAds && PlayerPrefs.GetInt("RemoveAds", 0) == 0) {
            if(AdmobHandler.GetInstance().ChooseInterstitialToShow()) {
                canShowAds = false;
            }
        }
    }

    private void OnEnable() {
        FidgetUIHolder.Instance.Fidget.RemoveRotationGesture();
    }

    private void OnDisable() {
        FidgetUIHolder.Instance.Fidget.AddRotationGesture();
    }

    /// <summary>
    /// Unlike ShowReward, the given coins are used directly as the reward. No scale-in tween plays,
    /// the spin counter is hidden, and neither the best score nor the interstitial counter changes.
    /// </summary>
    public void ShowOffLineReward(int coins) {
        Debug.Log("Show reward");
        normalSpinCount = coins;
        // Smaller rewards get larger multipliers: 2 gives x50, 10 gives x10, and 31 or more gives
        // x2. For 0, the button reads +50 and the x text below is skipped.
        if(normalSpinCount == 0) {
            multi = 0;
            collectXText.text = "+50";
        } else if(normalSpinCount <= 2) {
            multi = 50;
        } else if(normalSpinCount <= 4) {
            multi = 30;
        } else if(normalSpinCount <= 10) {
            multi = 10;
        } else if(normalSpinCount <= 20) {
            multi = 5;
        } else if(normalSpinCount <= 30) {
            multi = 4;
        } else {
            multi = 2;
        }
        if(multi > 0) {
            collectXText.text = "x" + multi;
        }
        gameObject.SetActive(true);
        spin.gameObject.SetActive(false);
        spin.text = spinCount + string.Empty;
        reward.text = normalSpinCount + string.Empty;
        title.text = "OFFLINE REWARD";
    }

    public void ShowReward(int spinCount, int mode) {
        int oldBestCount = PlayerPrefs.GetInt("BestScore", 0);
        if(spinCount > oldBestCount) {
            PlayerPrefs.SetInt("BestScore", spinCount);
        }
        collectCount++;
        if(collectCount >= 3) {
            collectCount = 0;
            canShowAds = true;
        }
        // Mode 0 gives one coin per 4 spins, rounded up; any other mode gives one per 25. For
        // example, 10 spins in mode 0 gives ceil(2.5) = 3, so multi is 30. The same 10 spins in
        // another mode gives 1, so multi is 50.
        normalSpinCount = mode == 0 ? (int)Mathf.Ceil(spinCount / 4f) : (int)Mathf.Ceil(spinCount / 25f);
        if(normalSpinCount == 0) {
            multi = 0;
            collectXText.text = "+50";
        } else if(normalSpinCount <= 2) {
            multi = 50;
        } else if(normalSpinCount <= 4) {
            multi = 30;
        } else if(normalSpinCount <= 10) {
            multi = 10;
        } else if(normalSpinCount <= 20) {
            multi = 5;
        } else if(normalSpinCount <= 30) {
            multi = 4;
        } else {
            multi = 2;
        }
        if(multi > 0) {
            collectXText.text = "x" + multi;
        }
        this.spinCount = spinCount;
        this.mode = mode;
        gameObject.SetActive(true);
        // The panel and all three buttons start at scale zero. The panel grows in 0.2 s, then the
        // buttons pop in one after another, 0.3 s apart.
        gameObject.transform.localScale = Vector3.zero;
        collectButton.gameObject.transform.localScale = Vector3.zero;
        collectXButton.gameObject.transform.localScale = Vector3.zero;
        shareButton.gameObject.transform.localScale = Vector3.zero;

        spin.gameObject.SetActive(true);
        spin.text = spinCount + string.Empty;
        reward.text = normalSpinCount + string.Empty;
        title.text = "SPINS";
        LeanTween.scale(gameObject, Vector3.one, 0.2f).setOnComplete(delegate {
            LeanTween.scale(collectButton.gameObject, Vector3.one, 0.5f).setEaseInOutElastic();
            LeanTween.scale(collectXButton.gameObject, Vector3.one, 0.5f).setEaseInOutElastic().setDelay(0.3f);
            LeanTween.scale(shareButton.gameObject, Vector3.one, 0.5f).setEaseInOutElastic().setDelay(0.6f);
        });
    }

    public void HideReward() {
        gameObject.SetActive(false);
    }

    public void OnCollectCoin() {
        FidgetUIHolder.Instance.Effect.ShowEffect(normalSpinCount);
        FidgetUIHolder.Instance.Fidget.Restart();
        HideReward();
    }

    /// <summary>
    /// The restart and hide run as soon as the ad request returns, whether or not the callback has
    /// fired. The callback pays normalSpinCount * multi (e.g. 3 * 30 = 90), or 50 when multi is 0.
    /// An amount of -1 pays the plain reward through OnCollectCoin, which restarts and hides once
    /// more.
    /// </summary>
    public void OnCollectCointX() {
        bool success = AdmobHandler.GetInstance().ChooseRewardAdsToShow(delegate (string type, double amount) {
            if(amount != -1) {
                if(multi == 0) {
                    FidgetUIHolder.Instance.Effect.ShowEffect(50);
                } else {
                    FidgetUIHolder.Instance.Effect.ShowEffect(normalSpinCount * multi);
                }
            } else {
                OnCollectCoin();
            }
        });
        // If no rewarded ad could be shown, only the dialog appears and no coins are paid.
        if(!success) {
            FidgetUIHolder.Instance.Fidget.ShowNoVideoDialog();
        }
        FidgetUIHolder.Instance.Fidget.Restart();
        HideReward();
    }

    public bool IsActive() {
        return gameObject.activeSelf;
    }

    private bool canTakeScreenShot;
    public void ShareResult() {
        StartCoroutine(TakeScreenShot());
    }

    private void OnPostRender() {
        if(canTakeScreenShot) {
            TakeScreenShot();
        }
    }



    /// <summary>
    /// It waits for the end of the frame so ReadPixels captures the finished frame. Any old file is
    /// deleted first, and the texture is destroyed once it has been encoded.
    /// </summary>
    IEnumerator TakeScreenShot() {
        yield return new WaitForEndOfFrame();
        string screenShotPath = Application.persistentDataPath + "/screenshot.png";
        if(File.Exists(screenShotPath)) {
            File.Delete(screenShotPath);
        }
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height);
        screenShot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();
        var bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);

        // The file write runs on a worker thread. Starting the share coroutine is queued back to
        // the main thread, because coroutines must start there.
        Loom.RunAsync(() => {
            File.WriteAllBytes(screenShotPath, bytes);
            Debug.Log("Save to " + screenShotPath);
            Loom.QueueOnMainThread(() => {
                StartCoroutine(Share(screenShotPath, "Install " + Application.productName + 
                    " Games here: https://play.google.com/store/apps/details?id=" + Application.identifier));
            });
            canTakeScreenShot = false;
        });
    }

    IEnumerator Share(string screenShotPath, string text) {
        yield return new WaitForEndOfFrame();
        Share(text, screenShotPath, string.Empty, string.Empty);
    }

    public void Share(string shareText, string imagePath, string url, string subject = "") {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }
}
