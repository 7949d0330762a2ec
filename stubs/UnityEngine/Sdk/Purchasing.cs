// Stand-in for UnityEngine.Purchasing (Unity IAP): the store initialises with the products asked for, and every purchase answers unpaid unless a test sets StandInStore.Paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    /// <summary>
    /// The stand-in store's one switch: false (the default, and the only value outside tests) makes
    /// every purchase fail with PaymentDeclined; a test may set it true to have purchases complete
    /// through the listener's ProcessPurchase.
    /// </summary>
    public static class StandInStore
    {
        public static bool Paid;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public interface IExtensionProvider
    {
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }
    }

    /// <summary>
    /// The stand-in store has no catalogue: a product's title is its id and its price is "0.00".
    /// </summary>
    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }

        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            metadata.localizedTitle = definition.id;
            metadata.localizedPriceString = "0.00";
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase
        {
            get { return true; }
        }

        /// <summary>
        /// True once a paid purchase of a product that is not consumable completed.
        /// </summary>
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products.AddRange(products);
        }

        /// <summary>
        /// The product with that id, or null when the store was not asked for it.
        /// </summary>
        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Definitions.RemoveAll(d => d.id == id);
            Definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Initialises at once: the listener's OnInitialized gets a controller holding the products
        /// that the builder was given.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.Definitions)
            {
                products.Add(new Product(definition));
            }
            StoreController controller = new StoreController(listener, new ProductCollection(products));
            listener.OnInitialized(controller, controller);
        }

        private class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    Console.WriteLine("Store: unknown product " + productId);
                    listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                InitiatePurchase(product);
            }

            /// <summary>
            /// Answers at once: unpaid (OnPurchaseFailed with PaymentDeclined) unless
            /// StandInStore.Paid, then ProcessPurchase (a product that is not consumable then has a receipt).
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!StandInStore.Paid)
                {
                    Console.WriteLine("Store: purchase of " + product.definition.id + " unpaid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (product.definition.type != ProductType.Consumable)
                {
                    product.hasReceipt = true;
                }
                Console.WriteLine("Store: purchase of " + product.definition.id + " paid");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
