/*
 * xUnit tests drive the game's sign-in flow through the GameTest harness: they start the app, tap
 * scripted UI actions, then check the loaded scene, on-screen text, the log and PlayerPrefs.
 * Stored credentials are encrypted with AppUtils under the shared Key, so the tests decrypt them
 * to compare. Several tests call Start a second time to check that a stored sign-in is reused on
 * the next launch.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SignInTests : GameTest
{
    /// <summary>
    /// The tests decrypt stored PlayerPrefs values with this key, so they pass only if it matches
    /// the key those values were written with.
    /// </summary>
    const string Key = "ENCRYPTION_KEY_PLACEHOLDER";

    [Fact]
    public void DecryptGivesBackWhatEncryptHidOnlyWithTheSameKey()
    {
        string hidden = AppUtils.Encrypt("ann@mail.com", Key);
        Assert.DoesNotContain("ann", hidden);
        Assert.Equal("ann@mail.com", AppUtils.Decrypt(hidden, Key));
        // A wrong key may either throw or return other text; both outcomes count as not revealing
        // the email.
        string other;
        try
        {
            other = AppUtils.Decrypt(hidden, "another key");
        }
        catch (CryptographicException)
        {
            other = null;
        }
        Assert.NotEqual("ann@mail.com", other);
    }

    [Fact]
    public void FirstStartShowsSplashThenAuthenticationASecondLater()
    {
        Start();
        Assert.Contains("Scene splash loaded at 0.05s", Log);
        Assert.Equal("authentication", Engine.Scene);
        // The capture holds the seconds value from the log. The invariant culture makes "1.05"
        // parse the same in any locale.
        string at = Regex.Match(Log, @"Scene authentication loaded at ([\d.]+)s").Groups[1].Value;
        // The splash loads at 0.05s, so a load between 1 and 1.2 seconds means authentication
        // follows about one second later.
        Assert.InRange(float.Parse(at, CultureInfo.InvariantCulture), 1f, 1.2f);
        Assert.True(Shown("Authentication/Email"));
    }

    [Fact]
    public void SignUpOpensPlayWithTheNewUserAndATakenEmailIsRefused()
    {
        SignUp();
        Assert.Equal("play", Engine.Scene);
        Assert.Equal("Ann", Text("User/Name"));
        Assert.Equal("ann@mail.com", Text("User/Email"));
        Tap("Setting BackToAuthentication");
        // The same email with a different password must be refused, which leaves the app on the
        // authentication scene.
        Tap("type Email ann@mail.com", "type Password other1", "Authentication SignUp");
        Assert.Equal("authentication", Engine.Scene);
        Assert.Equal("Sign up failed! The email may be taken!", Text("Dialog/Message"));
    }

    [Fact]
    public void LogInBringsTheServersProgressAndAFailedOneStoresNothing()
    {
        SignUp();
        // Nine spins and one collect are expected to leave 3 coins and a best score of 9, which
        // the later log-in must bring back.
        Spin(9);
        Tap("Collect OnCollectCoin", "Setting BackToAuthentication");
        // Both a wrong password and an empty one must fail. Each must leave LogInType unset, so
        // the -1 default is returned, and Email empty.
        foreach (string password in new[] { "wrong11", "" })
        {
            Tap("type Email ann@mail.com", "type Password " + password, "Authentication LogIn");
            Assert.Equal("authentication", Engine.Scene);
            Assert.Equal("Log in failed! Check your email and password!", Text("Dialog/Message"));
            Assert.Equal(-1, PlayerPrefs.GetInt("LogInType", -1));
            Assert.Equal(string.Empty, PlayerPrefs.GetString("Email"));
        }
        // Only the password is retyped, so this relies on the email field still holding the value
        // typed in the loop.
        Tap("type Password secret1", "Authentication LogIn");
        Assert.Equal("play", Engine.Scene);
        Assert.Equal("3", Text("Coins"));
        Assert.Equal(9, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal("ann@mail.com", AppUtils.Decrypt(PlayerPrefs.GetString("Email"), Key));
    }

    [Fact]
    public void FacebookSignsInWithTheTokenSetAndWithNoneTheUserCancels()
    {
        Start();
        Tap("Authentication LogInFacebook");
        Assert.Contains("User cancelled login", Log);
        Assert.Equal("authentication", Engine.Scene);
        // The Facebook token comes from this variable. Without it, the first tap logged a
        // cancellation.
        Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", "fb-token-1");
        Tap("Authentication LogInFacebook");
        Assert.Equal("play", Engine.Scene);
        Assert.Equal("Facebook user", Define.currentUser.user.name);
        Assert.Equal(1, PlayerPrefs.GetInt("LogInType"));
        Assert.Equal("fb-token-1", AppUtils.Decrypt(PlayerPrefs.GetString("FBToken"), Key));
    }

    [Fact]
    public void PlayOfflineShowsAnAnonymousUser()
    {
        PlayOffline();
        Assert.Equal("play", Engine.Scene);
        Assert.Equal("Anonymous user", Text("User/Name"));
        Assert.Equal(2, PlayerPrefs.GetInt("LogInType"));
    }

    [Fact]
    public void NextStartSignsInWithTheStoredEmailOrToken()
    {
        SignUp();
        Start();
        Assert.Equal("play", Engine.Scene);
        Assert.Equal("ann@mail.com", Define.currentUser.user.email);

        Tap("Setting BackToAuthentication");
        Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", "fb-token-1");
        Tap("Authentication LogInFacebook");
        string id = Define.currentUser.user.id;
        // The variable is cleared, so the restart can only sign in with the stored FBToken.
        Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", null);
        Start();
        Assert.Equal("play", Engine.Scene);
        Assert.Equal(id, Define.currentUser.user.id);
    }

    [Fact]
    public void NextStartOfflineRestoresTheOfflineUser()
    {
        PlayOffline();
        Spin(9);
        // Playing offline again right after collecting shows 0 coins. The restart below then shows
        // the 3 coins and 9 spins.
        Tap("Collect OnCollectCoin", "Setting BackToAuthentication", "Authentication PlayOffline");
        Assert.Equal("0", Text("Coins"));
        Start();
        Assert.Equal("play", Engine.Scene);
        Assert.Equal("3", Text("Coins"));
        Assert.Equal(9, PlayerPrefs.GetInt("TotalSpin"));
    }

    [Fact]
    public void NextStartWithARejectedSignInForgetsItAndOpensAuthentication()
    {
        SignUp();
        // A different encrypted password makes the automatic sign-in on Start fail.
        PlayerPrefs.SetString("Password", AppUtils.Encrypt("changed", Key));
        Start();
        Assert.Equal("Something went wrong! Try again!", Text("Dialog/Message"));
        Tap("UIDialog OnOk");
        Assert.Equal("authentication", Engine.Scene);
        Assert.Equal(-1, PlayerPrefs.GetInt("LogInType", -1));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("Password"));
    }

    [Fact]
    public void ResetConnectionSignsInAgainAndRefreshesTheProgress()
    {
        SignUp();
        string token = Define.currentUser.token;
        // The "Coint" key is set to 999 so that the refresh resetting it to 0 can be seen.
        PlayerPrefs.SetInt("Coint", 999);
        bool done = false;
        ConnectionHandler.Instance.ResetConnection((success, text, code) => done = success);
        // Pending work is run here so the callback has fired before the asserts read done.
        Engine.RunUntilIdle();
        Assert.True(done);
        Assert.NotEqual(token, Define.currentUser.token);
        Assert.Equal(0, PlayerPrefs.GetInt("Coint"));
    }
}
