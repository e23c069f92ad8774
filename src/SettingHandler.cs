/*
 * Drives the slide-up settings panel: it loads the saved spinner's sound and sprite, shows the
 * user info or offline state, and switches tabs in a scroll snap. ShowSetting moves the panel and
 * a reward ads button with LeanTween between positions measured in Start, removing the spinner's
 * rotation gesture on show and adding it back on hide. The password change flow validates input,
 * calls RequestClient.UpdatePassword, resets the connection and resends on a 401, and on success
 * signs the user out through BackToAuthentication. The avatar comes from a file cache in
 * persistentDataPath and is downloaded again when the cache is missing, old or unreadable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class SettingHandler : MonoBehaviour
{
    [Header("UI")]
    public HorizontalScrollSnap listSetting;
    public Button cancelButton;
    public Button[] tabs;
    public Button rewardAdsButton;
    public GameObject settingContent;

    [Header("User Info")]
    public Button[] actions;
    public Image avatar;
    public Text username;
    public Text email;

    public LeaderBoardHandler leaderHandler;
    public GameObject offline;
    /// <summary>
    /// True between a show and the following hide; ShowSetting uses it to ignore repeated show
    /// calls.
    /// </summary>
    bool isShow = false;
    private float startY;
    private float targetY;
    private float startAdsX;
    private float targetAdsX;
    private Color pressedColor;

    void Awake()
    {
        // The stored value must have the form "a/b" with an integer after the slash: for "3/14"
        // the sound is spin_5 (14 % 9) and the sprite path is Fidget/3/14.
        string id = PlayerPrefs.GetString("FidgetVer1.0", "0/0");
        int index = int.Parse(id.Split('/')[1]);

        FidgetUIHolder.Instance.FidgetAudio.clip = Resources.Load<AudioClip>("SoundManager/Sounds/spin_" + index % 9);
        FidgetUIHolder.Instance.FidgetImage.sprite = Resources.Load<Sprite>("Fidget/" + id);
    }

    // Use this for initialization
    void Start()
    {
        GetUserInfo();
        ColorUtility.TryParseHtmlString("#C8C8C8FF", out pressedColor);
        startY = gameObject.transform.localPosition.y;
        // Target positions are measured once: the panel rises by its own height and the ads button
        // moves left by its own width.
        targetY = gameObject.GetComponent<RectTransform>().sizeDelta.y + startY;
        startAdsX = rewardAdsButton.gameObject.transform.localPosition.x;
        targetAdsX = startAdsX - rewardAdsButton.gameObject.GetComponent<RectTransform>().sizeDelta.x;
    }

    public void OnTabChanged(Button button)
    {
        // Each tab button's name must be its integer index; a name that is not a number makes
        // int.Parse throw.
        int tabID = int.Parse(button.name);
        for (int i = 0; i < tabs.Length; ++i)
        {
            if (i == tabID)
            {
                tabs[i].image.color = pressedColor;
                // The tab at index 2 also reloads the leaderboard each time it is selected.
                if (i == 2)
                {
                    leaderHandler.RefreshData();
                }
            }
            else
            {
                tabs[i].image.color = Color.white;
            }
        }

        listSetting.GoToScreen(tabID);
    }

    public void ShowSetting(bool isShow)
    {
        // A second show is ignored, but a hide always runs its tweens and resets the tabs.
        if (isShow && this.isShow)
        {
            return;
        }
        this.isShow = isShow;

        if (isShow)
        {
            LeanTween.moveLocalX(rewardAdsButton.gameObject, targetAdsX, 0.5f).setEaseOutElastic();
        }
        else
        {
            LeanTween.moveLocalX(rewardAdsButton.gameObject, startAdsX, 0.3f);
        }

        cancelButton.gameObject.SetActive(isShow);

        if (isShow)
        {
            settingContent.SetActive(true);
            FidgetUIHolder.Instance.Fidget.RemoveRotationGesture();
            LeanTween.moveLocalY(gameObject, targetY, 0.3f);
        }
        else
        {
            FidgetUIHolder.Instance.Fidget.AddRotationGesture();

            for (int i = 0; i < tabs.Length; ++i)
            {
                tabs[i].image.color = Color.white;
            }

            // Content is deactivated only when the slide-down finishes, so it stays visible during
            // the 0.3 second move.
            LeanTween.moveLocalY(gameObject, startY, 0.3f).setOnComplete(() =>
            {
                settingContent.SetActive(false);
            });
        }
    }

    public void ShowRewardAds()
    {
        // When no reward video can be chosen, a notification of type NO_VIDEO is shown with empty
        // callbacks.
        if (!AdmobHandler.GetInstance().ChooseRewardAdsToShow(OnAdsRewardCallback))
        {
            UIDialog.Instance.ShowNotificationDialog(() =>
                        {
                        }, () =>
                        {
                        }, UIDialog.DIALOG.NO_VIDEO);
        }
    }

    public bool IsSettingShow()
    {
        return isShow;
    }

    void OnAdsRewardCallback(string type, double amount)
    {
        Debug.Log("Reward " + type + " " + amount);

        // An amount of -1 gives no effect; any other amount plays the same effect with 50,
        // whatever the amount.
        if (amount != -1)
        {
            FidgetUIHolder.Instance.Effect.ShowEffect(50);
        }
    }

    #region User Info
    public void ChangePassword()
    {
        UIDialog.Instance.ShowInputDialog((string text) =>
        {
            // Inputs shorter than 6 characters show a notice whose confirm action hides it and
            // opens the input dialog again.
            if (string.IsNullOrEmpty(text) || text.Length < 6)
            {
                UIDialog.Instance.ShowNotificationDialog(() =>
                {
                    UIDialog.Instance.HideDialog();
                    ChangePassword();
                }, null, "Password length less than 6!");
            }
            else
            {
                UIDialog.Instance.ShowLoading();
                SendChangePassword(text);
            }
        }, () => { }, "Enter your new password!", true);
    }

    void SendChangePassword(string newPassword)
    {
        RequestClient.Instance.UpdatePassword(newPassword, (bool success, string data, long responseCode) =>
        {
            if (success)
            {
                UIDialog.Instance.HideLoading();
                // A successful change ends the session: confirming the notice signs out through
                // BackToAuthentication.
                UIDialog.Instance.ShowNotificationDialog(() =>
                {
                    BackToAuthentication();
                }, null, "Update password successful! Please check your email!");
            }
            else
            {
                // A 401 triggers ConnectionHandler.ResetConnection; if that succeeds the same new
                // password is sent again with the loading indicator still up, otherwise the app
                // returns to the authentication scene.
                if (responseCode == 401)
                {
                    ConnectionHandler.Instance.ResetConnection((bool ckSuccess, string ckMessage, long ckCode) =>
                    {
                        if (ckSuccess)
                        {
                            SendChangePassword(newPassword);
                        }
                        else
                        {
                            UIDialog.Instance.HideLoading();
                            UIDialog.Instance.ShowNotificationDialog(() =>
                            {
                                SceneManager.LoadScene("authentication");
                            }, null, "Lost connectionto server!");
                        }
                    });
                }
                else
                {
                    UIDialog.Instance.HideLoading();
                    UIDialog.Instance.ShowNotificationDialog(() =>
                        {
                        }, null, "Update password failed!");
                }
            }
        });
    }

    public void BackToAuthentication()
    {
        // Runs the AppUtils helpers before clearing Define.currentUser and Define.fidgets, then
        // loads the authentication scene.
        AppUtils.UpdateOfflineUser();
        AppUtils.ResetUser();
        AppUtils.ResetInfo();

        Define.currentUser = null;
        Define.fidgets = null;
        SceneManager.LoadScene("authentication");
    }

    void GetUserInfo()
    {
        if (Define.currentUser != null)
        {
            offline.SetActive(false);
            // Requires at least three entries in actions: the first is hidden when LogInType is 1,
            // the second shows only for a signed-in user, the third only when offline.
            if (PlayerPrefs.GetInt("LogInType") == 1)
            {
                actions[0].gameObject.SetActive(false);
            }
            else
            {
                actions[0].gameObject.SetActive(true);
            }
            actions[1].gameObject.SetActive(true);
            actions[2].gameObject.SetActive(false);
            username.text = Define.currentUser.user.name;
            email.text = Define.currentUser.user.email;
            GetCachedWWW(Define.currentUser.user.picture);
        }
        else
        {
            offline.SetActive(true);
            actions[0].gameObject.SetActive(false);
            actions[1].gameObject.SetActive(false);
            actions[2].gameObject.SetActive(true);
            username.text = "Anonymous user";
        }
    }

    IEnumerator GetUserAvatar(WWW www, string filePath, bool isWeb)
    {
        yield return www;

        if (www.error == null)
        {
            if (isWeb)
            {
                // A fresh download is written to the cache file on success; a failed read of a
                // cached file deletes it so the next call downloads again.
                System.IO.File.WriteAllBytes(filePath, www.bytes);
            }

            Texture2D texture = www.texture;
            // The pivot (0, 0) puts the sprite's origin at its bottom-left corner.
            avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        }
        else
        {
            if (!isWeb)
            {
                System.IO.File.Delete(filePath);
            }

            Debug.Log("WWW ERROR " + www.error);
        }
        www.Dispose();
    }

    WWW GetCachedWWW(string url)
    {
        string filePath = Application.persistentDataPath;
        // The cache file is named by AppUtils.GetHashInt of the URL, so each picture URL maps to
        // one file.
        filePath += "/" + AppUtils.GetHashInt(url);
        WWW www;
        bool useCached = System.IO.File.Exists(filePath);
        if (useCached)
        {
            //Check time we've cached this file, force re-download every x hours
            System.DateTime t = System.IO.File.GetLastWriteTimeUtc(filePath);
            System.DateTime n = System.DateTime.UtcNow;
            double hrs = n.Subtract(t).TotalHours;
            // 300 hours is 12.5 days; an older file is fetched from the web again and overwritten.
            if (hrs > 300)//We wiil re-download after 300 hours
            {
                useCached = false;
            }
        }
        if (useCached)
        {
            string localurl = "file:///" + filePath;
            Debug.Log("TRYING FROM CACHE " + url + "  file " + localurl);
            www = new WWW(localurl);
        }
        else
        {
            www = new WWW(url);
        }
        // isWeb is true exactly when the request goes to the original URL, which decides whether
        // the result is written or the file deleted.
        StartCoroutine(GetUserAvatar(www, filePath, !useCached));

        return www;
    }
    #endregion

    public void RemoveAds()
    {
        Purchaser.Instance.BuyRemoveAds();
    }
}
