/*
 * Tests for the spin-and-collect loop. A spin gesture shows the collect panel with the turn count,
 * a coin reward and a multiplier. Collecting adds the coins, saves progress to the server and
 * resets the spinner. The tests also cover the reward tiers, the multiplied collect that needs a
 * rewarded video, and interstitials after every third collect unless ads are removed. They also
 * cover the one-time offline reward after 35 minutes away and sharing a screenshot through an
 * Android intent.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void SpinShowsTheTurnsAndCollectAddsTheCoins()
    {
        SignUp();
        Spin(9);
        Assert.Equal("SPINS", Text("Collect/Title"));
        Assert.Equal("9", Text("Collect/Spin"));
        Assert.Equal("3", Text("Collect/Reward"));
        Assert.Equal("x30", Text("CollectX/Text"));
        // The best score is saved as soon as the panel shows, before collecting.
        Assert.Equal(9, PlayerPrefs.GetInt("BestScore"));
        // A spin while the panel is open is not counted, so TotalSpin stays at 9.
        Spin(5);
        Assert.Equal(9, PlayerPrefs.GetInt("TotalSpin"));
        Tap("Collect OnCollectCoin");
        Assert.False(Shown("Collect"));
        Assert.Equal("3", Text("Coins"));
        // Collecting pushes coins, level and best score to the server record.
        Assert.Contains("\"coin\":3,\"level\":9,\"best_score\":9", ServerFile);
        Assert.Equal(0, GameObject.Find("Spinner").transform.localRotation.eulerAngles.z);
        Spin(2);
        // The best score keeps the maximum, while the total accumulates: 9 + 2 = 11.
        Assert.Equal(9, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(11, PlayerPrefs.GetInt("TotalSpin"));
    }

    [Fact]
    public void CollectTimesTheMultiplierNeedsAVideo()
    {
        PlayOffline();
        Spin(9);
        // The first multiplied collect pays 3 x 30 = 90.
        Tap("Collect OnCollectCointX");
        Assert.Equal(90, AppUtils.GetCoins());
        // ShowReward(0, 0) sets up the +50 reward, so the next multiplied collect adds 50: 90 + 50
        // = 140.
        GameObject.Find("Collect").GetComponent<CollectHandler>().ShowReward(0, 0);
        Tap("Collect OnCollectCointX");
        Assert.Equal(140, AppUtils.GetCoins());
        // With no video, the multiplied collect pays nothing, shows a dialog and closes the panel.
        Environment.SetEnvironmentVariable("ADMOB_NO_VIDEO", "1");
        Spin(9);
        Tap("Collect OnCollectCointX");
        Assert.Equal(140, AppUtils.GetCoins());
        Assert.Equal("No video available! Try again later!", Text("Dialog/Message"));
        Assert.False(Shown("Collect"));
    }

    [Fact]
    public void CoinsAndMultipliersFollowTheTiers()
    {
        PlayOffline();
        CollectHandler collect = GameObject.Find("Collect").GetComponent<CollectHandler>();
        // Each tuple is spins, mode, expected coins and expected multiplier text. In mode 0 the
        // coins equal spins / 4 rounded up, so 121 gives 31. The multiplier narrows as spins grow:
        // +50 at 0, x50 at 8, x30 at 16, x10 at 40, x5 at 80, x4 at 120 and x2 at 121. In mode 1,
        // 9 spins give 1 coin.
        foreach (var (spins, mode, coins, multiplier) in new[] { (0, 0, "0", "+50"), (8, 0, "2", "x50"), (16, 0, "4", "x30"),
            (40, 0, "10", "x10"), (80, 0, "20", "x5"), (120, 0, "30", "x4"), (121, 0, "31", "x2"), (9, 1, "1", "x50") })
        {
            collect.ShowReward(spins, mode);
            Assert.Equal(coins, Text("Collect/Reward"));
            Assert.Equal(multiplier, Text("CollectX/Text"));
        }
    }

    [Fact]
    public void EveryThirdPanelShowsAnInterstitialUnlessAdsAreRemoved()
    {
        PlayOffline();
        for (int i = 1; i <= 6; ++i)
        {
            Spin(1);
            Tap("Collect OnCollectCoin");
            // With integer division, the expected count after collects 1 to 6 is 0, 0, 1, 1, 1, 2.
            Assert.Equal(i / 3, Regex.Matches(Log, "Interstitial shown").Count);
        }
        PlayerPrefs.SetInt("RemoveAds", 1);
        for (int i = 0; i < 3; ++i)
        {
            Spin(1);
            Tap("Collect OnCollectCoin");
        }
        // Three more collects with RemoveAds set add no interstitial, so the count stays at 2.
        Assert.Equal(2, Regex.Matches(Log, "Interstitial shown").Count);
    }

    [Fact]
    public void ComingBackAfter35MinutesGivesAnOfflineRewardOnce()
    {
        PlayOffline();
        // Written in the format Convert.ToString produces, so the restart finds the reward due.
        PlayerPrefs.SetString("LastRewardedTime", Convert.ToString(DateTime.Now.AddMinutes(-35)));
        Start();
        Assert.Equal("OFFLINE REWARD", Text("Collect/Title"));
        Assert.Equal("3", Text("Collect/Reward"));
        Tap("Collect OnCollectCoin");
        Assert.Equal("3", Text("Coins"));
        // A second restart right after collecting shows no panel, so the reward is given once.
        Start();
        Assert.False(Shown("Collect"));
    }

    [Fact]
    public void ShareWritesTheScreenAsPngAndStartsTheChooser()
    {
        PlayOffline();
        string file = Path.Combine(data, "screenshot.png");
        // The old content shows that the file gets overwritten.
        File.WriteAllText(file, "old");
        Spin(1);
        Tap("Collect ShareResult");
        byte[] png = File.ReadAllBytes(file);
        // PNG signature bytes, then width and height read big-endian from the IHDR chunk at
        // offsets 16 and 20.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
        Assert.Equal(Screen.width, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
        Assert.Equal(Screen.height, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
        // LastStarted holds the last started intent; its text lists the calls that set it up.
        string intent = AndroidJavaObject.LastStarted.ToString();
        Assert.Contains("setType(image/png)", intent);
        Assert.Contains("putExtra(EXTRA_STREAM, android.net.Uri { parse(file://" + file + ") })", intent);
        Assert.Contains("putExtra(EXTRA_TEXT, Install Fidget Spinner Games here: https://play.google.com/store/apps/details?id=com.example.fidgetspinner)", intent);
        Assert.Contains("Activity started", Log);
    }
}
