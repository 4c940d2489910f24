// Stand-in for Unity IAP (the billing service): it initialises with the products and prices that it is
// given; every purchase and restore answers unpaid (failed). Only a test's own call (TestStore.Pays)
// makes it pay. Answers come in the next frame, as a store's would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ProductUnavailable,
        PaymentDeclined,
        UserCancelled,
        Unknown,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(decimal price, string currency)
        {
            localizedPrice = price;
            isoCurrencyCode = currency;
            // The price text is always dollars with two decimals here, so 2.5 gives $2.50; Unity
            // IAP takes it from the store, in the player's currency and format.
            localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// This is always true here; in Unity IAP it is false for a product that the store did not
        /// return.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
        /// <summary>When a subscription was bought, and whether it was bought as the free trial.</summary>
        internal DateTime purchaseDate;
        internal bool freeTrial;
    }

    public class ProductCollection
    {
        readonly List<Product> m_products;

        internal ProductCollection(List<Product> products)
        {
            m_products = products;
        }

        public Product[] all { get { return m_products.ToArray(); } }

        public Product WithID(string id)
        {
            return m_products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance()
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, decimal price)
        {
            products.Add(new Product(new ProductDefinition(id, type), new ProductMetadata(price, "USD")));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        /// <summary>Asks the store again for what this account owns; the answer comes to callback.</summary>
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>A subscription's state as the store reports it.</summary>
    public class SubscriptionInfo
    {
        readonly Product m_product;

        public SubscriptionInfo(Product product)
        {
            m_product = product;
        }

        /// <summary>
        /// This returns a bool here, where Unity IAP's SubscriptionInfo answers with its Result
        /// enum (True, False or Unsupported).
        /// </summary>
        public bool isSubscribed()
        {
            return m_product.hasReceipt && getExpireDate() > DateTime.Now;
        }

        public bool isFreeTrial()
        {
            return m_product.hasReceipt && m_product.freeTrial;
        }

        public DateTime getExpireDate()
        {
            // The expiry is always one month after the purchase here, whatever the product's
            // period; Unity IAP reads it from the store's receipt.
            return m_product.hasReceipt ? m_product.purchaseDate.AddMonths(1) : DateTime.MinValue;
        }

        public DateTime getCancelDate()
        {
            return DateTime.MinValue;
        }
    }

    /// <summary>Only tests set this: while it is true the store takes payments.</summary>
    public static class TestStore
    {
        public static bool Pays;
    }

    public static class UnityPurchasing
    {
        static List<Product> s_owned = new List<Product>();
        static GameObject s_runner;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_owned.Clear();
            // Initialisation always succeeds here, with whatever products were added; Unity IAP
            // calls OnInitializeFailed when the store is unavailable or knows none of the
            // products.
            Post(() => listener.OnInitialized(new Controller(listener, builder.products)));
        }

        static void Post(Action answer)
        {
            if (s_runner == null)
            {
                s_runner = new GameObject("Store") { hideFlags = HideFlags.HideAndDontSave };
                s_runner.AddComponent<StoreRunner>();
            }
            s_runner.GetComponent<StoreRunner>().answers.Add(answer);
        }

        class StoreRunner : MonoBehaviour
        {
            public readonly List<Action> answers = new List<Action>();

            void Update()
            {
                List<Action> due = answers.ToList();
                answers.Clear();
                due.ForEach(a => a());
            }
        }

        class Controller : IStoreController
        {
            readonly IStoreListener m_listener;
            int m_orders;

            public Controller(IStoreListener listener, List<Product> products)
            {
                m_listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null || !TestStore.Pays)
                {
                    Post(() => m_listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                string order = "GPA." + (++m_orders).ToString("0000");
                string payload = "{\"json\":\"{\\\"orderId\\\":\\\"" + order + "\\\",\\\"productId\\\":\\\"" + productId + "\\\"}\",\"signature\":\"\"}";
                product.receipt = new Newtonsoft.Json.Linq.JObject { ["Store"] = "GooglePlay", ["TransactionID"] = order, ["Payload"] = payload }.ToString(Newtonsoft.Json.Formatting.None);
                if (product.definition.type != ProductType.Consumable)
                {
                    product.freeTrial = product.definition.type == ProductType.Subscription && !s_owned.Any(p => p.definition.type == ProductType.Subscription);
                    product.purchaseDate = DateTime.Now;
                    s_owned.Remove(product);
                    s_owned.Add(product);
                }
                Post(() => m_listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                if (!TestStore.Pays)
                {
                    Post(() => callback(false));
                    return;
                }
                foreach (Product product in s_owned)
                {
                    Post(() => m_listener.ProcessPurchase(new PurchaseEventArgs(product)));
                }
                Post(() => callback(true));
            }
        }
    }
}
