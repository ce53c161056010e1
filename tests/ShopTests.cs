/*
 * Tests the shop screen: cached prices before the store answers, the listing's prices after it,
 * declined and paid purchases with the coins and gems they grant, a product missing from the
 * listing, a purchase before initialization, and restore on each platform. Expected log lines are
 * matched as substrings of the captured Output.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : SceneTest
{
    /// <summary>
    /// Common prefix of the shop's product ids, used to build the ids that the log should name.
    /// </summary>
    const string Pack = "com.renvevan.cookingcrazyfoodrestaurant.";

    [Fact]
    public void StartShowsTheCachedPricesInOrder()
    {
        ExampleScene scene = ExampleScene.Build("shop");
        EngineLoop.RunFrame();
        // Shop slot i shows cached price 3 + i, since indexes 3 to 8 of localPriceArray are the
        // six shop packs.
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(GameSetting.IAP_Currency, scene.shop.arrayCurrencyText[i].text);
            Assert.Equal(GameSetting.localPriceArray[3 + i], scene.shop.arrayPriceText[i].text);
        }
    }

    [Fact]
    public void TheStoresCurrencyAndPricesReplaceThem()
    {
        ExampleScene scene = Answered("shop");
        // Expected as the store's listing gives them: these six prices in shop order, all in EUR.
        Assert.Equal(new[] { "1.09", "2.19", "4.39", "5.49", "10.99", "21.99" }, Array.ConvertAll(scene.shop.arrayPriceText, text => text.text));
        Assert.All(scene.shop.arrayCurrencyText, text => Assert.Equal("EUR", text.text));
    }

    [Fact]
    public void AClickIsAPurchaseThatTheUnpaidStoreDeclines()
    {
        ExampleScene scene = Answered("shop");
        // Totals are read after Answered, so only the click's effect is compared.
        int[] before = Totals();
        scene.Click("juniorpack");
        Assert.Contains("Purchasing product id : '" + Pack + "juniorchefpack'", Output);
        // With payments off, the stub store answers the purchase with PaymentDeclined, so the
        // totals must not move.
        Assert.Contains("PurchaseFailureReason: PaymentDeclined", Output);
        Assert.Equal(before, Totals());
    }

    [Fact]
    public void APaidPackGrantsItsCoinsAndGems()
    {
        ExampleScene scene = Answered("shop");
        int[] before = Totals();
        UnityPurchasing.paymentsAccepted = true;
        scene.Click("masterpack");
        // The master pack is expected to grant 110000 coins and 1100 gems and to leave hearts
        // alone.
        Assert.Equal(new[] { before[0] + 110000, before[1] + 1100, before[2] }, Totals());
    }

    [Fact]
    public void ThePaidStarterPackGrantsItsCoinsAndGems()
    {
        ExampleScene scene = Answered("shop");
        // The flag lives in PlayerPrefs, which outlives tests, so it is reset to 0 before buying;
        // after the purchase it is expected to read 1.
        PlayerPrefs.SetInt("is_buy_starter_pack", 0);
        int[] before = Totals();
        UnityPurchasing.paymentsAccepted = true;
        scene.Click("btnBuyStarterPack");
        Assert.Equal(new[] { before[0] + 4000, before[1] + 25, before[2] }, Totals());
        Assert.Equal(1, PlayerPrefs.GetInt("is_buy_starter_pack"));
    }

    [Fact]
    public void AProductTheListingLacksIsNotBought()
    {
        ExampleScene scene = Answered("shop");
        // The subscription id is not in the listing, so its product is not available to purchase
        // and no purchase may start.
        scene.shop.BuyProductWithID(IAPManager.kProductIDSubscription);
        Assert.Contains("either is not found or is not available", Output);
        Assert.DoesNotContain("Purchasing product id", Output);
    }

    [Fact]
    public void APurchaseBeforeTheStoreAnswersIsNotInitialized()
    {
        // No frame runs after Build, so the store has not answered when the purchase is asked for.
        ExampleScene scene = ExampleScene.Build("shop");
        scene.shop.BuyProductWithID(Pack + "2500coins");
        Assert.Contains("BuyProductID FAIL. Not initialized.", Output);
    }

    [Fact]
    public void RestoreRunsOnAppleAndIsNotSupportedElsewhere()
    {
        ExampleScene scene = Answered("shop");
        // The platform is set by hand: on IPhonePlayer the test expects the restore to report
        // True, which is what the stub's RestoreTransactions answers; on LinuxPlayer it expects a
        // refusal.
        Application.platform = RuntimePlatform.IPhonePlayer;
        scene.Click("restore");
        Assert.Contains("RestorePurchases continuing: True", Output);
        Application.platform = RuntimePlatform.LinuxPlayer;
        scene.Click("restore");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", Output);
    }
}
