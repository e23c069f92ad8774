/*
 * Tests for the settings panel: sliding it open and closed, tabs that move a scroll snap page, the
 * rewarded video button, the user info area, changing the password, and signing out. The password
 * tests include a retry after a 401. Spin input is checked to be blocked while the panel is open
 * and working again once it closes. Dialog flows are driven by typing into Dialog/Input and
 * tapping UIDialog OnOk, and each step is checked through Dialog/Message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class SettingTests : GameTest
{
    [Fact]
    public void PanelSlidesOpenAndItsTabsGoToTheirScreens()
    {
        PlayOffline();
        Tap("Setting ShowSetting true");
        // When open, the panel sits at y -200 and the reward button at x 200; when closed they are
        // at -800 and 300.
        Assert.Equal(-200, GameObject.Find("Setting").transform.localPosition.y);
        Assert.Equal(200, GameObject.Find("RewardAds").transform.localPosition.x);
        Assert.True(Shown("Setting/Cancel"));
        // Spins are ignored while the panel is open, so no collect panel appears.
        Spin(4);
        Assert.False(Shown("Collect"));
        // Cleared to show that tab 1 does not load best scores but tab 2 does.
        Define.mBestScores = null;
        Tap("Setting OnTabChanged Tabs/1");
        Assert.Equal(1, GameObject.Find("Content").GetComponent<HorizontalScrollSnap>().CurrentPage);
        // The selected tab is tinted and the others are white.
        Assert.NotEqual(Color.white, GameObject.Find("Tabs/1").GetComponent<Image>().color);
        Assert.Equal(Color.white, GameObject.Find("Tabs/0").GetComponent<Image>().color);
        Assert.Null(Define.mBestScores);
        Tap("Setting OnTabChanged Tabs/2");
        Assert.NotNull(Define.mBestScores);
        Tap("Setting ShowSetting false");
        Assert.Equal(-800, GameObject.Find("Setting").transform.localPosition.y);
        Assert.Equal(300, GameObject.Find("RewardAds").transform.localPosition.x);
        // Closing hides the content and returns the tabs to white.
        Assert.False(Shown("Setting/Content"));
        Assert.Equal(Color.white, GameObject.Find("Tabs/1").GetComponent<Image>().color);
        Spin(4);
        Assert.True(Shown("Collect"));
    }

    [Fact]
    public void RewardVideoGivesFiftyCoinsWhenOneIsAvailable()
    {
        PlayOffline();
        Tap("Setting ShowRewardAds");
        // A rewarded video pays 50 coins.
        Assert.Equal(50, AppUtils.GetCoins());
        Environment.SetEnvironmentVariable("ADMOB_NO_VIDEO", "1");
        Tap("Setting ShowRewardAds");
        Assert.Equal(50, AppUtils.GetCoins());
        Assert.Equal("No video available! Try again later!", Text("Dialog/Message"));
    }

    [Fact]
    public void UserInfoShowsTheAccountOrTheAnonymousUser()
    {
        SignUp();
        Assert.Equal("64x64", GameObject.Find("User/Avatar").GetComponent<Image>().sprite.name);
        Assert.True(GameObject.Find("ChangePassword").activeSelf);
        Assert.True(GameObject.Find("SignOut").activeSelf);
        Assert.False(GameObject.Find("SignIn").activeSelf);
        // A fresh sign-up does not read from the cache; the restart does, and the avatar still
        // loads.
        Assert.DoesNotContain("TRYING FROM CACHE", Log);
        Start();
        Assert.Contains("TRYING FROM CACHE", Log);
        Assert.Equal("64x64", GameObject.Find("User/Avatar").GetComponent<Image>().sprite.name);

        Tap("Setting BackToAuthentication");
        Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", "fb-token-1");
        // With the token set, LogInFacebook succeeds, and that account type gets no
        // change-password button.
        Tap("Authentication LogInFacebook");
        Assert.False(GameObject.Find("ChangePassword").activeSelf);

        Tap("Setting BackToAuthentication", "Authentication PlayOffline");
        // Offline play shows the anonymous user with the offline marker, and a sign-in button
        // instead of sign-out.
        Assert.Equal("Anonymous user", Text("User/Name"));
        Assert.True(GameObject.Find("User/Offline").activeSelf);
        Assert.True(GameObject.Find("SignIn").activeSelf);
        Assert.False(GameObject.Find("SignOut").activeSelf);
    }

    [Fact]
    public void ChangePasswordAsksAgainWhenShortAndSignsOutWhenDone()
    {
        SignUp();
        // A 3-character password fails the 6-character minimum; tapping OK then asks for the
        // password again.
        Tap("Setting ChangePassword", "type Dialog/Input abc", "UIDialog OnOk");
        Assert.Equal("Password length less than 6!", Text("Dialog/Message"));
        Tap("UIDialog OnOk");
        Assert.Equal("Enter your new password!", Text("Dialog/Message"));
        Tap("type Dialog/Input newpass1", "UIDialog OnOk");
        Assert.Equal("Update password successful! Please check your email!", Text("Dialog/Message"));
        // After success, OK signs out to authentication, and logging in with the new password
        // reaches play.
        Tap("UIDialog OnOk");
        Assert.Equal("authentication", Engine.Scene);
        Tap("type Email ann@mail.com", "type Password newpass1", "Authentication LogIn");
        Assert.Equal("play", Engine.Scene);
    }

    [Fact]
    public void ChangePasswordOn401SignsInAgainAndResends()
    {
        // Registers a first account so that the second sign-up, which becomes the current user,
        // gets id 2.
        SignUp("bob@mail.com");
        Tap("Setting BackToAuthentication");
        SignUp();
        // The wrong id makes the server answer 401; the client signs in again with the stored
        // credentials, which restores id 2, and resends the change.
        Define.currentUser.user.id = "1";
        Tap("Setting ChangePassword", "type Dialog/Input newpass1", "UIDialog OnOk");
        Assert.Contains("401", Log);
        Assert.Equal("2", Define.currentUser.user.id);
        Assert.Equal("Update password successful! Please check your email!", Text("Dialog/Message"));

        Tap("UIDialog OnOk");
        SignUp("cy@mail.com");
        Define.currentUser.user.id = "1";
        // The stored password becomes an encrypted wrong one, so the sign-in after the 401 fails
        // with a connection message and OK returns to authentication.
        PlayerPrefs.SetString("Password", AppUtils.Encrypt("wrong11", "ENCRYPTION_KEY_PLACEHOLDER"));
        Tap("Setting ChangePassword", "type Dialog/Input newpass1", "UIDialog OnOk");
        Assert.Equal("Lost connectionto server!", Text("Dialog/Message"));
        Tap("UIDialog OnOk");
        Assert.Equal("authentication", Engine.Scene);
    }

    [Fact]
    public void SignOutKeepsTheOfflineProgressAndClearsTheRest()
    {
        PlayOffline();
        Spin(9);
        Tap("Collect OnCollectCoin", "Setting BackToAuthentication");
        Assert.Equal("authentication", Engine.Scene);
        // Signing out removes the login type, the coins, the current user and the fidgets.
        Assert.Equal(-1, PlayerPrefs.GetInt("LogInType", -1));
        Assert.Equal(0, AppUtils.GetCoins());
        Assert.Null(Define.currentUser);
        Assert.Null(Define.fidgets);
        User kept = null;
        // The offline user's saved data keeps the 3 coins and best score 9 from the earlier spin
        // of 9.
        AppUtils.GetUserData(user => kept = user);
        Assert.Equal(3, kept.coin);
        Assert.Equal(9, kept.best_score);
    }
}
