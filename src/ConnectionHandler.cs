/*
 * Signs the player in with a Facebook token or with an email and password. RequestClient does the
 * authentication, and its success flag, data and response code are passed on to the caller.
 * Credentials are kept in PlayerPrefs, encrypted through AppUtils. ResetConnection uses the stored
 * login type to sign in again without asking the user; on success it parses the user into
 * Define.currentUser and copies its fields into PlayerPrefs. The instance sets itself as the
 * shared instance in Awake.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionHandler : MonoBehaviour
{
    private static ConnectionHandler instance;
    public static ConnectionHandler Instance { get { return instance; } }

    /// <summary>
    /// LogInFacebook saves this callback so that AuthCallback, which the Facebook SDK invokes
    /// later, can answer the same caller.
    /// </summary>
    private Action<bool, string, long> onComplete;

    private void Awake() {
        instance = this;
    }

    public void LogInFacebook(Action<bool, string, long> onComplete) {
        this.onComplete = onComplete;
        string token = PlayerPrefs.GetString("FBToken", string.Empty);
        PlayerPrefs.SetString("FBToken", token);
        // A stored token skips the Facebook dialog and goes straight to the server. Without one,
        // FB.LogInWithReadPermissions opens the dialog and AuthCallback continues from there.
        if(!string.IsNullOrEmpty(token)) {
            token = AppUtils.Decrypt(token, "ENCRYPTION_KEY_PLACEHOLDER");
            UIDialog.Instance.ShowLoading();
            RequestClient.Instance.AuthenticateFacebook(token, delegate (bool success, string data, long responseCode) {
                onComplete(success, data, responseCode);
            });
        } else {
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, AuthCallback);
        }
    }

    private void AuthCallback(ILoginResult result) {
        if(FB.IsLoggedIn) {
            Debug.Log("FB logged in");
            UIDialog.Instance.ShowLoading();
            var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            // The token is stored encrypted before the server call, so later calls reuse it even
            // if this authentication fails.
            PlayerPrefs.SetString("FBToken", AppUtils.Encrypt(aToken.TokenString, "ENCRYPTION_KEY_PLACEHOLDER"));
            RequestClient.Instance.AuthenticateFacebook(aToken.TokenString, delegate (bool success, string data, long responseCode) {
                onComplete(success, data, responseCode);
            });
        } else {
            // On cancel or failure, onComplete is not called, so the caller gets no answer.
            Debug.Log("User cancelled login");
        }
    }

    /// <summary>
    /// Unlike ResetConnection, this stores no credentials and does not set Define.currentUser; the
    /// caller receives the raw response.
    /// </summary>
    public void LogIn(string email, string password, Action<bool, string, long> onComplete) {
        RequestClient.Instance.Authenticate(email, password, delegate (bool success, string data, long responseCode) {
            onComplete(success, data, responseCode);
        });
    }

    public void ResetConnection(Action<bool, string, long> onComplete) {
        // LogInType 1 means Facebook and 0 means email. Any other value, or missing stored
        // credentials, returns without calling onComplete.
        int logInType = PlayerPrefs.GetInt("LogInType", -1);
        if(logInType == 1) {
            string token = PlayerPrefs.GetString("FBToken", string.Empty);
            PlayerPrefs.SetString("FBToken", token);
            if(!string.IsNullOrEmpty(token)) {
                token = AppUtils.Decrypt(token, "ENCRYPTION_KEY_PLACEHOLDER");
                RequestClient.Instance.AuthenticateFacebook(token, delegate (bool success, string data, long responseCode) {
                    if(success) {
                        AuthenUser user = JsonUtility.FromJson<AuthenUser>(data);
                        Define.currentUser = user;
                        PlayerPrefs.SetInt("LogInType", 1);
                        SaveUserData();
                    }
                    onComplete(success, data, responseCode);
                });
            }
        } else if(logInType == 0) {
            string email = PlayerPrefs.GetString("Email", string.Empty);
            if(!string.IsNullOrEmpty(email)) {
                email = AppUtils.Decrypt(email, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            string password = PlayerPrefs.GetString("Password", string.Empty);
            if(!string.IsNullOrEmpty(password)) {
                password = AppUtils.Decrypt(password, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            if(!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password)) {
                RequestClient.Instance.Authenticate(email, password, delegate (bool success, string data, long responseCode) {
                    if(success) {
                        AuthenUser user = JsonUtility.FromJson<AuthenUser>(data);
                        Define.currentUser = user;
                        PlayerPrefs.SetString("Email", AppUtils.Encrypt(email, "ENCRYPTION_KEY_PLACEHOLDER"));
                        PlayerPrefs.SetString("Password", AppUtils.Encrypt(password, "ENCRYPTION_KEY_PLACEHOLDER"));
                        PlayerPrefs.SetInt("LogInType", 0);
                        SaveUserData();
                    }
                    onComplete(success, data, responseCode);
                });
            }
        }
    }

    /// <summary>
    /// Reads Define.currentUser.user, so it must run only after a successful login has set it. Note
    /// that the user's level is written under the TotalSpin key.
    /// </summary>
    public void SaveUserData() {
        PlayerPrefs.SetString("Spinners", Define.currentUser.user.spinner);
        PlayerPrefs.SetInt("Coint", Define.currentUser.user.coin);
        PlayerPrefs.SetInt("TotalSpin", Define.currentUser.user.level);
        PlayerPrefs.SetInt("BestScore", Define.currentUser.user.best_score);
        PlayerPrefs.SetInt("RemoveAds", Define.currentUser.user.remove_ads ? 1 : 0);

    }
}
