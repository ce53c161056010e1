/*
 * Tests the offer screen through ExampleScene: each test sets internet reachability and payments
 * first, then clicks and checks the shown texts, the button, the stored totals and the log. Since
 * PlayerPrefs keeps totals across tests, each test compares against the totals it read before its
 * click.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class OfferTests : SceneTest
{
    [Fact]
    public void WithInternetStartShowsTheCachedPrices()
    {
        // Set explicitly, since the default is read off the machine that runs the tests.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ExampleScene scene = ExampleScene.Build("offer");
        // A single frame runs Start but leaves the store unanswered, so the cached GameSetting
        // values at indexes 10 and 9 are expected; the starter pack's one text joins currency and
        // price with a space.
        EngineLoop.RunFrame();
        Assert.Equal(GameSetting.IAP_Currency, scene.offer.lifeCurrency.text);
        Assert.Equal(GameSetting.localPriceArray[10], scene.offer.lifePrice.text);
        Assert.Equal(GameSetting.IAP_Currency + " " + GameSetting.localPriceArray[9], scene.offer.startPackPrice.text);
    }

    [Fact]
    public void WithoutInternetAClickShowsTheMessageAndBuysNothing()
    {
        ExampleScene scene = Answered("offer");
        // Internet is cut only after the store has answered, and payments are accepted so that a
        // purchase that did start would change the totals.
        Application.internetReachability = NetworkReachability.NotReachable;
        UnityPurchasing.paymentsAccepted = true;
        int[] before = Totals();
        scene.Click("ButtonBuy");
        // Restored at once because Application's properties are static and outlive the test.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Contains("No internet connection", Output);
        Assert.DoesNotContain("Purchasing product id", Output);
        Assert.Equal(before, Totals());
    }

    [Fact]
    public void ThePaidLifeUpgradeAddsFiveHearts()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ExampleScene scene = Answered("offer");
        // Index 2 of Totals is the heart total.
        int hearts = Totals()[2];
        UnityPurchasing.paymentsAccepted = true;
        scene.Click("ButtonBuy");
        // Expected after the paid upgrade: five lives shown, ButtonBuy hidden, five more hearts
        // stored and the top bar showing the new total.
        Assert.Equal("5", scene.offer.numberLife.text);
        Assert.False(scene.offer.buttonBuy.activeInHierarchy);
        Assert.Equal(hearts + 5, Totals()[2]);
        Assert.Equal((hearts + 5).ToString(), scene.topBar.heartText.text);
    }

    [Fact]
    public void ThePaidStarterPackLeavesALostLevelForTheMapAndShowsAWonOne()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityPurchasing.paymentsAccepted = true;
        ExampleScene lost = Answered("offer");
        // Shown before the click so that the purchase finds a lost level; the offer panel is then
        // expected to be destroyed, which makes lost.offer convert to false.
        lost.gameManage._gameLose.SetActive(true);
        lost.Click("btnBuyStarterPack");
        Assert.Contains("SceneManager.LoadScene: Map", Output);
        Assert.False(lost.offer);

        ExampleScene won = Answered("offer");
        won.gameManage._gameWin.SetActive(true);
        // Marks the output so far, so the check below sees only what the second click logged.
        int length = Output.Length;
        won.Click("btnBuyStarterPack");
        Assert.DoesNotContain("LoadScene", Output.Substring(length));
        Assert.True(won.gameManage._gameWin.activeInHierarchy);
        Assert.False(won.offer);
    }
}
