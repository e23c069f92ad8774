/*
 * Runs at app start: it checks for an offline coin reward, registers a push-notification handler,
 * then routes by the login type saved in PlayerPrefs. Type -1 (none saved) opens the
 * authentication scene after one second, 0 re-authenticates with the stored email and password, 1
 * with a stored Facebook token, and 2 plays offline with user data fetched through AppUtils. The
 * online paths store the response in Define.currentUser and the RemoveAds flag, then load the
 * config file before entering the play scene. A failed authentication resets the user and returns
 * to login once the dialog's callback runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using OneSignalPush.MiniJSON;
using Facebook.Unity;

public class SplashHandler : MonoBehaviour
{
    void Start()
    {
    
        // Exceptions thrown synchronously by the reward check are caught inside CheckReward, so
        // the notification setup and routing below still run.
        CheckReward();
        // Taps on notifications are passed to the static HandleNotificationOpened.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").HandleNotificationOpened(HandleNotificationOpened).EndInit();
        NextScene();
    }

    void CheckReward()
    {

        try
        {
            // The amount passed to the callback is saved under CoinReward; if the check throws,
            // the empty catch leaves that key as it was.
            RewardManager.CheckOfflineReward((x) =>
            {
                PlayerPrefs.SetInt("CoinReward", x);
            });
        }
        catch (Exception)
        {

        }
    }

    void NextScene()
    {
        // -1 is the default when no login type has been saved. Values outside -1 to 2 match no
        // branch, so no scene is loaded from here.
        int login = PlayerPrefs.GetInt("LogInType", -1);
        Debug.Log("LogIn Type " + login);
        if (login == -1)
        {
            // Invoke finds the method by its name string, so renaming GoToLogIn would break this
            // call and the two other Invoke calls.
            Invoke("GoToLogIn", 1f);
        }
        else if (login == 0)
        {
            //callevik
            LogInCallevik();
        }
        else if (login == 1)
        {
            //fb
            LogInFB();
        }
        else if (login == 2)
        {
            PlayOffline();
        }
    }

    void GoToLogIn()
    {
        SceneManager.LoadScene("authentication");
    }

    void PlayOffline()
    {
        // User data is requested only after the config file loads. A null user still enters play,
        // keeping whatever values PlayerPrefs already held.
        AppUtils.GetConfigFile((success) =>
        {
            if (success)
            {
                AppUtils.GetUserData((x) =>
                {
                    if (x != null)
                    {
                        PlayerPrefs.SetString("Spinners", x.spinner);
                        PlayerPrefs.SetInt("Coint", x.coin);
                        PlayerPrefs.SetInt("TotalSpin", x.level);
                        PlayerPrefs.SetInt("BestScore", x.best_score);
                        // PlayerPrefs has no bool type, so the flag is stored as 1 or 0.
                        PlayerPrefs.SetInt("RemoveAds", x.remove_ads?1:0);
                        SceneManager.LoadScene("play");
                    }
                    else
                    {
                        SceneManager.LoadScene("play");
                    }

                    
                });
            }
            else
            {
                // On config failure the dialog's action is empty, so the app stays on the splash
                // scene.
                UIDialog.Instance.HideLoading();
                UIDialog.Instance.ShowNotificationDialog(() =>
                {

                }, null, "Something went wrong! Try again!");
            }
        });
    }

    void LogInFB()
    {
        // An empty value means no token was saved, and the login scene opens after one second.
        string storeToken = PlayerPrefs.GetString("FBToken", string.Empty);
        Debug.Log(storeToken);
        if (!string.IsNullOrEmpty(storeToken))
        {
            // The token is decrypted with the same key that the email path uses.
            storeToken = AppUtils.Decrypt(storeToken, "ENCRYPTION_KEY_PLACEHOLDER");
            RequestClient.Instance.AuthenticateFacebook(storeToken, (success, data, responseCode) =>
            {
                if (success)
                {
                    // The response body is JSON parsed into AuthenUser; its user.remove_ads field
                    // sets the local flag.
                    AuthenUser authen = JsonUtility.FromJson<AuthenUser>(data);
                    Define.currentUser = authen;
                    PlayerPrefs.SetInt("RemoveAds", Define.currentUser.user.remove_ads ? 1 : 0);
                    Debug.Log(authen.token);
                    AppUtils.GetConfigFile((s) =>
                    {
                        if (s)
                        {
                            SceneManager.LoadScene("play");
                        }
                        else
                        {
                            UIDialog.Instance.HideLoading();
                            UIDialog.Instance.ShowNotificationDialog(() =>
                            {

                            }, null, "Something went wrong! Try again!");
                        }
                    });
                }
                else
                {
                    // Failed authentication clears the stored user through ResetUser and returns
                    // to the authentication scene, but only once the dialog's callback fires.
                    UIDialog.Instance.ShowNotificationDialog(() =>
                    {
                        AppUtils.ResetUser();
                        GoToLogIn();
                    }, null, "Something went wrong! Try again!");
                }

            });
        }
        else
        {
            Invoke("GoToLogIn", 1f);
        }
    }

    void LogInCallevik()
    {
        string storeEmail = PlayerPrefs.GetString("Email", string.Empty);
        string storePassword = PlayerPrefs.GetString("Password", string.Empty);
        // Both the email and the password must be present. If either is missing, the login scene
        // opens after one second.
        if (!string.IsNullOrEmpty(storeEmail) && !string.IsNullOrEmpty(storePassword))
        {
            storeEmail = AppUtils.Decrypt(storeEmail, "ENCRYPTION_KEY_PLACEHOLDER");
            storePassword = AppUtils.Decrypt(storePassword, "ENCRYPTION_KEY_PLACEHOLDER");
            RequestClient.Instance.Authenticate(storeEmail, storePassword, (success, data, responseCode) =>
            {
                if (success)
                {
                    AuthenUser authen = JsonUtility.FromJson<AuthenUser>(data);
                    Define.currentUser = authen;
                    PlayerPrefs.SetInt("RemoveAds", Define.currentUser.user.remove_ads ? 1 : 0);
                    AppUtils.GetConfigFile((s) =>
                    {
                        if (s)
                        {
                            SceneManager.LoadScene("play");
                        }
                        else
                        {
                            UIDialog.Instance.HideLoading();
                            UIDialog.Instance.ShowNotificationDialog(() =>
                            {

                            }, null, "Something went wrong! Try again!");
                        }
                    });
                }
                else
                {
                    UIDialog.Instance.ShowNotificationDialog(() =>
                    {
                        AppUtils.ResetUser();
                        GoToLogIn();
                    }, null, "Something went wrong! Try again!");
                }
            });
        }
        else
        {
            Invoke("GoToLogIn", 1f);
        }
    }

    /// <summary>
    /// Being static, the handler uses no instance state, so it does not depend on this scene's
    /// object still existing.
    /// </summary>
    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {

        OSNotificationPayload payload = result.notification.payload;
        string message = payload.body;
        string actionID = result.action.actionID;
        print("GameControllerExample:HandleNotificationOpened: " + message);
        string debugMessage = "Notification opened with text: " + message;
        Dictionary<string, object> additionalData = payload.additionalData;
        if (additionalData != null)
        {
            Debug.Log("[HandleNotificationOpened] message " + message + ", additionalData: " + Json.Serialize(
                     additionalData));

            object appIdValue;
            string app_id = additionalData.TryGetValue("app_id", out appIdValue) ? appIdValue as string : null;
            if (!string.IsNullOrEmpty(app_id))
            {
                Application.OpenURL("market://details?id=" + app_id);
            }
        }
        else
        {
            Debug.Log("[HandleNotificationOpened] Additional Data == null");
        }
        if (actionID != null)
            debugMessage = "Pressed ButtonId: " + actionID;
    }
}
