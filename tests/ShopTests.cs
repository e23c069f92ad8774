/*
 * Tests for purchases. Coin packs and remove-ads go through Billing, whose Paid flag decides
 * whether the store completes. Fidgets are bought with coins, and the change is sent to the
 * server. The tests also check that the shop blocks spin input unless settings are open, and that
 * the chosen fidget is saved and restored on the next start.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void CoinsArePaidOnlyWhenTheStoreIsPaid()
    {
        PlayOffline();
        Tap("Shop ShowShop", "Shop/Coin2 BuyCoin 2");
        // The unpaid store logs the failure with product id and index and adds nothing.
        Assert.Contains("Purchase failed coin3 2", Log);
        Assert.Equal(0, AppUtils.GetCoins());
        Billing.Paid = true;
        Tap("Shop/Coin2 BuyCoin 2");
        // Pack 2 gives 20000, and pack 9 adds 3000 more for 23000.
        Assert.Equal(20000, AppUtils.GetCoins());
        Tap("Shop/Coin7 BuyCoin 9");
        Assert.Equal(23000, AppUtils.GetCoins());
    }

    [Fact]
    public void ShopTurnsSpinInputOffUnlessSettingsAreOpen()
    {
        PlayOffline();
        Tap("Shop ShowShop");
        Spin(4);
        Assert.False(Shown("Collect"));
        // Showing and hiding the shop while settings are open, then closing settings, leaves
        // spinning enabled.
        Tap("Shop HideShop", "Setting ShowSetting true", "Shop ShowShop", "Shop HideShop", "Setting ShowSetting false");
        Spin(4);
        Assert.True(Shown("Collect"));
    }

    [Fact]
    public void RemoveAdsWhenPaidStopsInterstitials()
    {
        SignUp();
        Tap("Setting RemoveAds");
        // An unpaid purchase leaves RemoveAds at 0.
        Assert.Equal(0, PlayerPrefs.GetInt("RemoveAds"));
        Billing.Paid = true;
        Tap("Setting RemoveAds");
        Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));
        // A paid purchase stores the flag locally and on the server, and three collects then show
        // no interstitial.
        Assert.Contains("\"remove_ads\":true", ServerFile);
        for (int i = 0; i < 3; ++i)
        {
            Spin(1);
            Tap("Collect OnCollectCoin");
        }
        Assert.DoesNotContain("Interstitial shown", Log);
    }

    [Fact]
    public void BuyingAFidgetWithEnoughCoinsMovesItToTheOwnedList()
    {
        SignUp();
        Billing.Paid = true;
        // Coin pack 0 gives 3000, which leaves 2500 after the 500 fidget; tab 1 shows the fidgets
        // for sale.
        Tap("Shop/Coin0 BuyCoin 0", "Setting ShowSetting true", "Setting OnTabChanged Tabs/1");
        Assert.Equal("500", Text("20/Content/Item0/Badge/Price"));
        Tap("20/Content/Item0 PurchaseFidget");
        Assert.Equal("Do you want to buy this fidget?", Text("Dialog/Message"));
        Tap("UIDialog OnOk");
        Assert.Equal(2500, AppUtils.GetCoins());
        // The owned list grows from 00 to 00,01 and the item moves to the owned group; the next
        // fidget for sale costs 1000.
        Assert.Equal("00,01", PlayerPrefs.GetString("Spinners"));
        Assert.True(Shown("10/Content/Item1"));
        Assert.Equal("1000", Text("20/Content/Item0/Badge/Price"));
        Assert.Contains("\"spinner\":\"00,01\",\"coin\":2500", ServerFile);
    }

    [Fact]
    public void AFidgetWhosePaymentFailsCannotBeSelected()
    {
        SignUp();
        Billing.Paid = true;
        Tap("Shop/Coin0 BuyCoin 0", "Setting ShowSetting true", "20/Content/Item0 PurchaseFidget");
        // The server now refuses, so the purchase reports an error and selecting the item keeps
        // the default fidget.
        UnityWebRequest.MessageHandler = new Refusing();
        Tap("UIDialog OnOk");
        Assert.Equal("Something went wrong! Try again!", Text("Dialog/Message"));
        Tap("UIDialog OnOk", "20/Content/Item0 OnSelectFidget");
        Assert.Equal("Fidget/0/0", GameObject.Find("Spinner").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void BuyingWithTooFewCoinsChangesNothing()
    {
        PlayOffline();
        Tap("Setting ShowSetting true", "20/Content/Item1 PurchaseFidget");
        Assert.Equal("You don't have enough coins!", Text("Dialog/Message"));
        Tap("UIDialog OnOk");
        Assert.Equal(0, AppUtils.GetCoins());
        // Group 0 still holds four fidgets and nothing is saved as owned.
        Assert.Equal(4, Define.fidgetGroups[0].Count);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("Spinners"));
    }

    [Fact]
    public void AnOwnedFidgetIsSelectedAndKeptForTheNextStart()
    {
        Start();
        // Set before play begins so the saved owned list is read when the play scene starts.
        PlayerPrefs.SetString("Spinners", "01");
        // Selecting item 1 from the sale list leaves the default sprite 0/0.
        Tap("Authentication PlayOffline", "Setting ShowSetting true", "20/Content/Item1 OnSelectFidget");
        Assert.Equal("Fidget/0/0", GameObject.Find("Spinner").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Tap("10/Content/Item0 OnSelectFidget");
        Assert.Equal("Fidget/0/1", GameObject.Find("Spinner").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Selecting a fidget also switches the spin sound.
        Assert.Equal("SoundManager/Sounds/spin_1", GameObject.Find("Spinner").GetComponent<AudioSource>().clip.name);
        // The restart keeps the chosen fidget.
        Start();
        Assert.Equal("Fidget/0/1", GameObject.Find("Spinner").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }
}
