using UnityEngine;

public class GameSetting
{
    // The last known currency and prices of the game's products, shown until the store answers.
    // 0 to 2: the gem packs; 3 to 8: the shop's six packs, in the order IAPManager adds them; 9: the starter pack; 10: the life upgrade.
    public static string IAP_Currency = "USD";
    public static string[] localPriceArray = { "0.99", "4.99", "9.99", "0.99", "1.99", "3.99", "4.99", "9.99", "19.99", "2.99", "1.99" };

    public static void showNoInternetPopup()
    {
        Debug.Log("No internet connection. Please check your connection and try again.");
    }
}
