/*
 * Connects the game's coin and gem shop to Unity IAP. OnEnable registers seven products and a
 * subscription with the store. Once the store calls back OnInitialized, it fills six currency
 * labels and six price labels from the store's metadata; until then, Start shows cached values
 * from GameSetting. A shop button calls buyIAPs, which maps the clicked object's name to a store
 * id and starts the purchase. The store answers through ProcessPurchase, which passes the id to
 * addCoinGem to grant coins, gems and PlayerPrefs flags. The store references are static fields of
 * this class, and they are cleared on each enable.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    /// <summary>
    /// Generic id under which the subscription is registered; the IDs table in InitializePurchasing
    /// maps it to each store's own id.
    /// </summary>
    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.renvevan.cookingcrazyfoodrestaurant";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.renvevan.cookingcrazyfoodrestaurant";
    /// <summary>
    /// Stays null until OnInitialized sets it, and OnEnable resets it, so IsInitialized reports
    /// false until the store calls back again.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Both arrays need at least six entries, because Start and OnInitialized write indices 0 to 5
    /// without checking the length.
    /// </summary>
    public Text[] arrayCurrencyText;
    public Text[] arrayPriceText;

    private string[] arrayCurrency;
    /// <summary>
    /// Holds the ISO currency code of the last available product seen in OnInitialized, and stays
    /// null if no product is available.
    /// </summary>
    private string _Currency;

    public Text startPackPrice;

    /// <summary>
    /// Awake overwrites this on every instance, so the most recently awakened IAPManager is the one
    /// reachable here.
    /// </summary>
    public static IAPManager instance
    {
        get;set;
    }
    void Awake()
    {
        instance = this;
    }

	void Start ()
    {
        // The cached currency from GameSetting is shown only until OnInitialized replaces it with
        // the store's code.
        for (int i = 0; i < 6; i++)
        {
            arrayCurrencyText[i].text = GameSetting.IAP_Currency;
        }

        // Cached prices come from indices 3 to 8 of GameSetting.localPriceArray, so label 0 shows
        // index 3 and label 5 shows index 8, and that list needs at least nine entries.
        arrayPriceText[0].text = GameSetting.localPriceArray[3];
        arrayPriceText[1].text = GameSetting.localPriceArray[4];
        arrayPriceText[2].text = GameSetting.localPriceArray[5];
        arrayPriceText[3].text = GameSetting.localPriceArray[6];
        arrayPriceText[4].text = GameSetting.localPriceArray[7];
        arrayPriceText[5].text = GameSetting.localPriceArray[8];
    }

    void OnEnable()
    {
        // Clearing the static controller makes InitializePurchasing pass its IsInitialized check,
        // so every enable builds the catalogue again and calls UnityPurchasing.Initialize again.
        m_StoreController = null;
        // Begin to configure our connection to Purchasing
        InitializePurchasing();
    }


    /// <summary>
    /// The result arrives asynchronously through OnInitialized or OnInitializeFailed, not as a
    /// return value.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // These ids must match the ones buyIAPs passes to BuyProductID and the ones
        // ProcessPurchase compares; otherwise a purchase can't start or its reward isn't granted.
        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.2500coins", ProductType.Consumable);

        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.4500coins", ProductType.Consumable);

        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.10000coins", ProductType.Consumable);

        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.juniorchefpack", ProductType.Consumable);

        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.masterchefpack", ProductType.Consumable);

        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.souschefpack", ProductType.Consumable);

        // Unlike the six packs above, the starter pack is registered as non-consumable.
        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.beststarterpack", ProductType.NonConsumable);

        // The subscription is registered under the generic id, and the IDs table tells each store
        // which store-specific id stands for it.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs
            {
                { kProductNameAppleSubscription, AppleAppStore.Name},
                { kProductNameGooglePlaySubscription, GooglePlay.Name},
            });


        // Passing this component as the IStoreListener routes all four callbacks below to it.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// The name parameter is ignored: the switch reads the name of the object currently selected in
    /// the EventSystem. That object therefore needs a name matching one of the cases, or no
    /// purchase starts, though the click sound still plays.
    /// </summary>
    public void buyIAPs(string name)
    {
        SoundManager.instance.SoundButtonClick();
        // Needs EventSystem.current and a selected object, since both this log and the switch
        // dereference them.
        Debug.Log("Name of button:::" +EventSystem.current.currentSelectedGameObject.name);
        switch (EventSystem.current.currentSelectedGameObject.name)
        {
            // Button names and product ids differ, for example the "500Coins" button buys the
            // 2500coins product.
            case "500Coins":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.2500coins");
                break;
            case "3000Coins":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.4500coins");
                break;
            case "6000Coins":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.10000coins");
                break;
            case "juniorpack":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.juniorchefpack");
                break;
            case "masterpack":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.masterchefpack");
                break;
            case "sounspack":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.souschefpack");
                break;
            case "btnBuyStarterPack":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.beststarterpack");
                break;
        }
    }

    /// <summary>
    /// Called from ProcessPurchase with a store id, and that id alone chooses the case. The log
    /// line still reads the EventSystem's selected object, so one must be set.
    /// </summary>
    public void addCoinGem(string name)
    {
        Debug.Log("Name of button:::" + EventSystem.current.currentSelectedGameObject.name);
        switch (name)
        {
            // Each case grants fixed amounts, for example 800 coins for the 2500coins id and 4500
            // coins for the 4500coins id.
            case "com.renvevan.cookingcrazyfoodrestaurant.2500coins":
                GameConstan.AddCoin(800);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.renvevan.cookingcrazyfoodrestaurant.4500coins":
                GameConstan.AddCoin(4500);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.renvevan.cookingcrazyfoodrestaurant.10000coins":
                GameConstan.AddCoin(10000);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.renvevan.cookingcrazyfoodrestaurant.juniorchefpack":
                GameConstan.AddCoin(50000);
                GameConstan.AddGem(500);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.renvevan.cookingcrazyfoodrestaurant.masterchefpack":
                GameConstan.AddCoin(110000);
                GameConstan.AddGem(1100);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.renvevan.cookingcrazyfoodrestaurant.souschefpack":
                GameConstan.AddCoin(250000);
                GameConstan.AddGem(2500);
                SoundManager.instance.Sound_BuyIAP();
                break;
            // Besides coins and gems, the starter pack stores is_buy_starter_pack as 1 in
            // PlayerPrefs.
            case "com.renvevan.cookingcrazyfoodrestaurant.beststarterpack":
                GameConstan.AddCoin(4000);
                GameConstan.AddGem(25);
                PlayerPrefs.SetInt("is_buy_starter_pack", 1);
                SoundManager.instance.Sound_BuyIAP();
                break;
        }
        // This runs after the switch for every name, matched or not, so any processed purchase
        // sets buyAnyThing to 1.
        PlayerPrefs.SetInt("buyAnyThing", 1);
    }

    /// <summary>
    /// Public entry point that buys directly by store id, without the button-name mapping in
    /// buyIAPs.
    /// </summary>
    public void BuyProductWithID(string id)
    {
        BuyProductID(id);
    }
    /// <summary>
    /// Only starts a purchase: the reward comes later in ProcessPurchase, and failures arrive in
    /// OnPurchaseFailed. If the store isn't initialized, or the id is unknown or unavailable, it
    /// only logs.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Only iPhone and macOS players are handled. Restored transactions are delivered to
    /// ProcessPurchase, which runs addCoinGem for each of them.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback's bool only says whether the restore request ran, and it is only
            // logged.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Prices are collected in products.all order, and unavailable products are skipped, so any
        // missing product shifts every later index in localPriceArray.
        foreach (Product item in controller.products.all)
        {
            if (item.availableToPurchase)
            {

                Debug.Log(string.Join(" LOCAL PRICEEEE::::: ",
                    new[]
                    {
                                item.metadata.localizedTitle,
        item.metadata.localizedDescription,
                                item.metadata.isoCurrencyCode,
                                item.metadata.localizedPrice.ToString(),
                                item.metadata.localizedPriceString,
                                item.transactionID,
                                item.receipt
                    }));

                // This is overwritten for each available product, so the labels show the last
                // product's code.
                _Currency = item.metadata.isoCurrencyCode;
                // localizedPrice is a decimal stored as bare text, for example "4.99", while the
                // symbol-bearing localizedPriceString is only logged.
                localPriceArray.Add(item.metadata.localizedPrice.ToString());
            }
        }

        // All six currency labels get the same code.
        for (int i = 0; i < 6; i++)
        {

            arrayCurrencyText[i].text = _Currency;
        }



        // Needs at least six available products; with fewer, indexing throws and the remaining
        // labels keep their cached prices. The list is never cleared, so after a re-initialization
        // indices 0 to 5 still hold the first run's prices.
        arrayPriceText[0].text = localPriceArray[0];
        arrayPriceText[1].text = localPriceArray[1];
        arrayPriceText[2].text = localPriceArray[2];
        arrayPriceText[3].text = localPriceArray[3];
        arrayPriceText[4].text = localPriceArray[4];
        arrayPriceText[5].text = localPriceArray[5];
    }
    /// <summary>
    /// Appended to only in OnInitialized, and never cleared between enables.
    /// </summary>
    private List<string> localPriceArray = new List<string>();

    /// <summary>
    /// Only logs, so IsInitialized stays false, and BuyProductID and RestorePurchases keep logging
    /// failures until a later enable initializes the store.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }



    /// <summary>
    /// Each branch compares the id ordinally and passes the same literal to addCoinGem. Returning
    /// Complete tells Unity IAP the transaction is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.5gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.5gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.45gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.45gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.100gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.100gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.2500coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.2500coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.4500coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.4500coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.10000coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.10000coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.juniorchefpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.juniorchefpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.masterchefpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.masterchefpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.souschefpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.souschefpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.beststarterpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.beststarterpack");
        }
        else
        {
            // Unknown ids are logged but still reach the Complete return below.
            Debug.Log("Error no product !");
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Logs the store-specific id rather than the generic one, and grants nothing.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
