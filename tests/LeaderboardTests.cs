/*
 * Tests for the leaderboard list in the settings panel and for opening push notifications. Players
 * seeds the server file with four users whose levels, scores and coins all differ. Rows reads back
 * the visible list items as "Rank Name Level Score" strings joined by " | ". The tests check the
 * order when switching between level mode and coin mode, that a refused request keeps the rows
 * already shown, and that the rank request returns the signed-in user's place.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class LeaderboardTests : GameTest
{
    void Players()
    {
        // Each entry is the rest of a user object after its id key; the next line wraps each one
        // with a picture field inside a "user" object and writes them all as one JSON array.
        string[] users = { "\"1\",\"name\":\"Lee\",\"level\":350,\"best_score\":999,\"coin\":10", "\"2\",\"name\":\"Max\",\"level\":50,\"best_score\":1500,\"coin\":5000",
            "\"3\",\"name\":\"Sam\",\"level\":20,\"best_score\":2500000,\"coin\":1", "\"4\",\"name\":\"Zoe\",\"level\":0,\"best_score\":1000000000,\"coin\":100" };
        File.WriteAllText(Path.Combine(data, "server-users.json"), "[" + string.Join(",", users.Select(u => "{\"user\":{\"id\":" + u + ",\"picture\":\"https://game-server.example/pictures/1.png\"}}")) + "]");
    }

    static string Rows()
    {
        // Checks items 0 to 4 and skips hidden ones, so only the rows the game filled in appear.
        return string.Join(" | ", Enumerable.Range(0, 5).Where(i => Shown("List/Content/Item" + i))
            .Select(i => string.Join(" ", new[] { "Rank", "Name", "Level", "Score" }.Select(t => Text("List/Content/Item" + i + "/" + t)))));
    }

    [Fact]
    public void ListsByLevelOrByCoinWithTheScoreTiers()
    {
        Players();
        PlayOffline();
        Tap("Setting ShowSetting true");
        // Scores are shown in tiers: below a thousand as they are, then K, M and B with two
        // decimals. For example, 1500 gives 1.50K and 2500000 gives 2.50M. Level 350 shows as
        // Lv.3, and levels 50, 20 and 0 all show as Lv.1.
        string byLevel = "1 Lee Lv.3 999 | 2 Max Lv.1 1.50K | 3 Sam Lv.1 2.50M | 4 Zoe Lv.1 1.00B";
        Assert.Equal(byLevel, Rows());
        Assert.Equal("64x64", GameObject.Find("List/Content/Item0/Avatar").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Tap("Mode/1");
        // Mode 1 orders by coin, descending: 5000, 100, 10, 1.
        string byCoin = "1 Max Lv.1 1.50K | 2 Zoe Lv.1 1.00B | 3 Lee Lv.3 999 | 4 Sam Lv.1 2.50M";
        Assert.Equal(byCoin, Rows());
        // Changing to tab 2 keeps the order of the current mode.
        Tap("Setting OnTabChanged Tabs/2");
        Assert.Equal(byCoin, Rows());
        Tap("Mode/0");
        Assert.Equal(byLevel, Rows());
    }

    [Fact]
    public void AFailedRequestLeavesTheList()
    {
        Players();
        PlayOffline();
        Tap("Setting ShowSetting true");
        HttpMessageHandler server = UnityWebRequest.MessageHandler;
        // Every request now gets a 500, so loading coin mode fails; the handler is put back before
        // asserting.
        UnityWebRequest.MessageHandler = new Refusing();
        Tap("Mode/1");
        UnityWebRequest.MessageHandler = server;
        // The list is still in level order, so the failed load left the old rows in place.
        Assert.StartsWith("1 Lee", Rows());
        Tap("Setting OnTabChanged Tabs/2");
        Assert.StartsWith("1 Lee", Rows());
    }

    [Fact]
    public void RankIsTheSignedInUsersPlaceByLevel()
    {
        Players();
        SignUp();
        string rank = null;
        // The callback receives a success flag, the body text and a status code; only the body is
        // kept.
        RequestClient.Instance.GetCurrenRank((success, text, code) => rank = text);
        // Runs the queued work so the request completes before the assertion.
        Engine.RunUntilIdle();
        Assert.Equal("{\"rank\":4}", rank);
    }
}

public class PushTests : GameTest
{
    [Fact]
    public void AnOpenedNotificationWithAnAppIdOpensItsStorePage()
    {
        Start();
        // The notification carries another app's id, which opens that app's page through a market:
        // URL.
        Tap("notify com.example.other");
        Assert.Contains("OpenURL market://details?id=com.example.other", Log);
        OneSignal.OpenNotification("hello", new System.Collections.Generic.Dictionary<string, object> { { "level", 3 } }, null);
        Assert.Contains("additionalData: {\"level\":3}", Log);
        // A notification with no additional data is logged rather than acted on.
        OneSignal.OpenNotification("hello", null, null);
        Assert.Contains("[HandleNotificationOpened] Additional Data == null", Log);
        // Only the first notification opened a URL; the other two only logged.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(Log, "OpenURL"));
    }
}
