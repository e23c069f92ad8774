/*
 * Runs the sign-in screen's choices: email log in, sign up, a third-party log in and offline play.
 * Each successful choice records LogInType and loads the fidget catalogue through
 * AppUtils.GetConfigFile, and only after that loads the play scene. If the catalogue fails to
 * load, the player stays here and sees a dialog. Sign up logs in with the same email and password
 * once the account exists. The email requests show the loading cover first and hide it in their
 * reply.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene "authentication". Stores the sign-in that SplashHandler reads at the next start: LogInType
/// 0 with Email and Password encrypted, 1 with ConnectionHandler's FBToken, or 2 for offline.
/// </summary>
public class AuthenticationHandler : MonoBehaviour
{
    public InputField email;
    public InputField password;
    public InputField username;

    public void LogIn()
    {
        LogIn(email.text, password.text);
    }

    public void SignUp()
    {
        // The field texts are captured now, so the reply logs in with what was submitted even if
        // the fields change while the request waits.
        string userEmail = email.text;
        string userPassword = password.text;
        UIDialog.Instance.ShowLoading();
        RequestClient.Instance.CreateUser(userEmail, userPassword, username.text, (bool success, string data, long responseCode) =>
        {
            if (success)
            {
                // LogIn shows the loading cover again and hides it when its own reply arrives.
                LogIn(userEmail, userPassword);
            }
            else
            {
                UIDialog.Instance.HideLoading();
                UIDialog.Instance.ShowNotificationDialog(() =>
                {
                }, null, "Sign up failed! The email may be taken!");
            }
        });
    }

    public void LogInFacebook()
    {
        ConnectionHandler.Instance.LogInFacebook((bool success, string data, long responseCode) =>
        {
            UIDialog.Instance.HideLoading();
            if (success)
            {
                OnLogIn(data, 1);
            }
            else
            {
                UIDialog.Instance.ShowNotificationDialog(() =>
                {
                }, null, "Facebook log in failed!");
            }
        });
    }

    public void PlayOffline()
    {
        // Sets no currentUser, so whatever progress PlayerPrefs already hold is carried into play.
        PlayerPrefs.SetInt("LogInType", 2);
        LoadPlay();
    }

    void LogIn(string userEmail, string userPassword)
    {
        UIDialog.Instance.ShowLoading();
        ConnectionHandler.Instance.LogIn(userEmail, userPassword, (bool success, string data, long responseCode) =>
        {
            UIDialog.Instance.HideLoading();
            if (success)
            {
                // Credentials are stored only after the server accepts them. Encrypt draws a
                // random IV each time, so the stored text differs between log ins of the same
                // account.
                PlayerPrefs.SetString("Email", AppUtils.Encrypt(userEmail, "ENCRYPTION_KEY_PLACEHOLDER"));
                PlayerPrefs.SetString("Password", AppUtils.Encrypt(userPassword, "ENCRYPTION_KEY_PLACEHOLDER"));
                OnLogIn(data, 0);
            }
            else
            {
                UIDialog.Instance.ShowNotificationDialog(() =>
                {
                }, null, "Log in failed! Check your email and password!");
            }
        });
    }

    /// <summary>
    /// The server's progress replaces the local one, as in ConnectionHandler.ResetConnection.
    /// </summary>
    void OnLogIn(string data, int logInType)
    {
        // A non-null Define.currentUser is what AppUtils.SetCoins and SetOwnSpinners test before
        // sending progress to the server.
        Define.currentUser = JsonUtility.FromJson<AuthenUser>(data);
        PlayerPrefs.SetInt("LogInType", logInType);
        ConnectionHandler.Instance.SaveUserData();
        LoadPlay();
    }

    void LoadPlay()
    {
        // The catalogue must be in Define before the play scene starts, because CategoryHandler
        // indexes Define.fidgetGroups in its Start.
        AppUtils.GetConfigFile((bool success) =>
        {
            if (success)
            {
                SceneManager.LoadScene("play");
            }
            else
            {
                UIDialog.Instance.ShowNotificationDialog(() =>
                {
                }, null, "Something went wrong! Try again!");
            }
        });
    }
}
