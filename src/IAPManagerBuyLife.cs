/*
 * Handles store purchases for the life upgrade and the starter pack, using the same flow as
 * IAPManager. OnEnable registers those two products plus a subscription, and OnInitialized fills
 * the life and starter-pack labels. buyIAPs starts a purchase from the clicked button's name, and
 * ProcessPurchase hands the bought id to addCoinGem. The life upgrade adds five hearts, hides the
 * buy button and sets PlayerPrefs flags. The starter pack grants coins and gems, may destroy this
 * object, and moves on from a visible win or lose screen. Its static store references belong to
 * this class, separate from IAPManager's.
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

public class IAPManagerBuyLife : MonoBehaviour, IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.renvevan.cookingcrazyfoodrestaurant";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.renvevan.cookingcrazyfoodrestaurant";

    /// <summary>
    /// Last currency code seen in OnInitialized, and null if no product is available.
    /// </summary>
    private string _Currency;
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Store prices in products.all order; index 0 feeds lifePrice and index 1 feeds
    /// startPackPrice.
    /// </summary>
    private List<string> localPriceArray = new List<string>();

    /// <summary>
    /// Awake overwrites this, so the latest awakened instance is the one reachable here.
    /// </summary>
    public static IAPManagerBuyLife instance
    {
        get;
        set;
    }

    /// <summary>
    /// The three labels are null-checked before use, but buttonBuy is not, so it must be assigned
    /// for the life upgrade branch.
    /// </summary>
    public Text lifePrice;
    public Text lifeCurrency;
    public Text numberLife;
    public GameObject buttonBuy;


    /// <summary>
    /// Besides showing the price, a set startPackPrice makes a starter-pack purchase destroy this
    /// GameObject.
    /// </summary>
    public Text startPackPrice;



    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The cached life price and currency appear only with internet, while the starter pack
        // price below is set regardless. GameSetting.localPriceArray must hold at least eleven
        // entries, since indices 9 and 10 are read.
        if (SkeletonIRVExample.HasInternet())
        {


            if (lifeCurrency)
            {
                lifeCurrency.text = GameSetting.IAP_Currency;
            }
            if (lifePrice)
            {
                lifePrice.text = GameSetting.localPriceArray[10];
            }
        }

        if (startPackPrice)
        {
            // Currency and price are joined by a space, for example "USD 4.99".
            startPackPrice.text = GameSetting.IAP_Currency + " " + GameSetting.localPriceArray[9];
        }
    }

    void OnEnable()
    {
        // Clearing the controller forces a fresh UnityPurchasing.Initialize on every enable.
        m_StoreController = null;
        // Begin to configure our connection to Purchasing
        InitializePurchasing();
    }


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

        // Both products are non-consumable here, and the starter pack id is the same one
        // IAPManager registers.
        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.upgradelifes", ProductType.NonConsumable);

        builder.AddProduct("com.renvevan.cookingcrazyfoodrestaurant.beststarterpack", ProductType.NonConsumable);

        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs
            {
                { kProductNameAppleSubscription, AppleAppStore.Name},
                { kProductNameGooglePlaySubscription, GooglePlay.Name},
            });


        // This component receives the IStoreListener callbacks for this catalogue.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// Without internet it shows the popup and starts nothing. Otherwise it ignores the parameter
    /// and switches on the selected object's name, as IAPManager.buyIAPs does.
    /// </summary>
    public void buyIAPs(string name)
    {
        SoundManager.instance.SoundButtonClick();
        if (!SkeletonIRVExample.HasInternet())
        {
            GameSetting.showNoInternetPopup();
            return;
        }
        switch (EventSystem.current.currentSelectedGameObject.name)
        {
            case "ButtonBuy":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.upgradelifes");
                break;
            case "btnBuyStarterPack":
                BuyProductID("com.renvevan.cookingcrazyfoodrestaurant.beststarterpack");
                break;
        }
    }

    /// <summary>
    /// Called from ProcessPurchase; the id passed in chooses the reward.
    /// </summary>
    public void addCoinGem(string name)
    {
        switch (name)
        {
            case "com.renvevan.cookingcrazyfoodrestaurant.upgradelifes":
                if (numberLife)
                {
                    // Shows 5 to match the five hearts added below, and the two PlayerPrefs flags
                    // record the purchase.
                    numberLife.text = "5";
                }
                buttonBuy.SetActive(false);
                PlayerPrefs.SetInt("is_buy_life", 1);
                SoundManager.instance.Sound_BuyIAP();
                PlayerPrefs.SetInt("BoostShopHeart", 1);
                GameConstan.AddHeart(5);
                // The heart display refreshes only when a top bar instance exists.
                if (TopBarMap.instance)
                {
                    TopBarMap.instance.updateHeart();
                }
                break;
            case "com.renvevan.cookingcrazyfoodrestaurant.beststarterpack":
                GameConstan.AddCoin(4000);
                GameConstan.AddGem(25);
                PlayerPrefs.SetInt("is_buy_starter_pack", 1);
                SoundManager.instance.Sound_BuyIAP();
                if (startPackPrice)
                {
                    // Destroy takes effect after the current frame, so the GameManage checks below
                    // still run in this call.
                    Destroy(gameObject);
                }
                // A visible win screen triggers GameWin; otherwise a visible lose screen goes back
                // to the map.
                if (GameManage.instance && GameManage.instance._gameWin.activeInHierarchy)
                {
                    GameManage.instance.GameWin();
                }
                else if (GameManage.instance && GameManage.instance._gameLose.activeInHierarchy)
                {
                    GameLost.instance.BackMap();
                }
                break;
        }
    }

    public void BuyProductWithID(string id)
    {
        BuyProductID(id);
    }
    /// <summary>
    /// Only starts the purchase; the reward comes through ProcessPurchase, and an uninitialized
    /// store or an unavailable id only logs.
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
    /// Only iPhone and macOS players are handled, and restored purchases are delivered to
    /// ProcessPurchase.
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

        // Collects prices of available products in products.all order, so an unavailable product
        // shifts the indices read below.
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

                // Overwritten for each available product, so the last one's code is shown.
                _Currency = item.metadata.isoCurrencyCode;
                localPriceArray.Add(item.metadata.localizedPrice.ToString());
            }
        }

        if (lifeCurrency)
        {
            lifeCurrency.text = _Currency;
        }
        if (lifePrice)
        {
            // Needs one available product; startPackPrice below needs two.
            lifePrice.text = localPriceArray[0];
        }
        if (startPackPrice)
        {
            // Built as "currency price", replacing Start's cached text.
            startPackPrice.text = _Currency + " " + localPriceArray[1];
        }
    }

    /// <summary>
    /// Only logs, so IsInitialized stays false until a later enable succeeds.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Returns Complete for every id, whether or not a branch matched.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.upgradelifes", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.upgradelifes");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.renvevan.cookingcrazyfoodrestaurant.beststarterpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.renvevan.cookingcrazyfoodrestaurant.beststarterpack");
        }
        else
        {
            Debug.Log("Error no product !");
        }


        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id and reason only; no reward or UI change happens.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
