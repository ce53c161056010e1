// Stand-in for Unity's in-app purchasing, a billing service that can't be had here: not Unity's code, only the members
// that src/ and tests/ call. It sells what listing.tsv beside this file lists and answers two frames after it is asked,
// as a real store answers over the network. It is unpaid: every purchase is declined, unless a test's own call sets
// UnityPurchasing.paymentsAccepted; then it delivers ProcessPurchase instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    /// <summary>
    /// Only PaymentDeclined exists in this stub; Unity's enum has further reasons, such as
    /// UserCancelled.
    /// </summary>
    public enum PurchaseFailureReason { PaymentDeclined }

    /// <summary>
    /// Unity's enum also has PurchasingUnavailable and AppNotKnown; this stub has only
    /// NoProductsAvailable.
    /// </summary>
    public enum InitializationFailureReason { NoProductsAvailable }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    // A product's ids in each store, as its initializer lists them: { id, store }.
    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            idByStore[store] = id;
        }

        internal string For(string store, string id)
        {
            string storeSpecificId;
            return idByStore.TryGetValue(store, out storeSpecificId) ? storeSpecificId : id;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return idByStore.GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id)
        {
            return Array.Find(all, product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        /// <summary>
        /// Returns a new module on each call in this stub, unlike Unity, which returns one shared
        /// instance.
        /// </summary>
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored here; in Unity the builder takes its store configuration
        /// from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        // The store is the device's own: Apple's on an Apple platform, else Google Play.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            bool apple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
            string storeSpecificId = storeIDs == null ? id : storeIDs.For(apple ? AppleAppStore.Name : GooglePlay.Name, id);
            products.Add(new ProductDefinition { id = id, storeSpecificId = storeSpecificId });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only a test's own call sets it: while it is false, the store declines every purchase.
        public static bool paymentsAccepted { get; set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.products);
            EngineLoop.Post(Store.AnswerFrames, () =>
            {
                if (Array.Exists(store.products.all, product => product.availableToPurchase))
                {
                    listener.OnInitialized(store, store);
                }
                else
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
            });
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal const int AnswerFrames = 2;

        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        // Each product that the listing holds is available with its metadata, in the order it was added.
        public Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            Dictionary<string, ProductMetadata> listing = new Dictionary<string, ProductMetadata>();
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "listing.tsv"));
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split('\t');
                listing[fields[0]] = new ProductMetadata
                {
                    isoCurrencyCode = fields[1],
                    localizedPrice = decimal.Parse(fields[2], CultureInfo.InvariantCulture),
                    localizedPriceString = fields[3],
                    localizedTitle = fields[4],
                    localizedDescription = fields[5]
                };
            }
            products = new ProductCollection
            {
                all = definitions.ConvertAll(definition =>
                {
                    ProductMetadata metadata;
                    bool listed = listing.TryGetValue(definition.id, out metadata);
                    return new Product { definition = definition, metadata = metadata ?? new ProductMetadata(), availableToPurchase = listed };
                }).ToArray()
            };
        }

        public void InitiatePurchase(Product product)
        {
            EngineLoop.Post(AnswerFrames, () =>
            {
                if (UnityPurchasing.paymentsAccepted)
                {
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        // Nothing is owned in an unpaid store, so a restore succeeds with nothing to deliver.
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineLoop.Post(AnswerFrames, () => callback(true));
        }
    }
}
