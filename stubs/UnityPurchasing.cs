// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes with the products it is
// asked for, priced from the catalog that the host fills. It declines every purchase unless a test
// has set approve. No store, no payment.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize makes a product for each id added to the ConfigurationBuilder, gives it the
    /// catalog price (null for an id not in the catalog) and marks it purchasable only if the
    /// catalog holds the id; it succeeds if any product is purchasable, and approve decides every
    /// purchase.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition { public string id; }
    public class ProductMetadata { public string localizedPriceString; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs { public Product purchasedProduct; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Host-facing: the store's price of each product id.</summary>
        public static Dictionary<string, string> catalog = new Dictionary<string, string>();
        /// <summary>Host-facing: only a test sets this; every purchase is declined while it is false.</summary>
        public static bool approve;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var id in builder.ids)
                store.products.all.Add(new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPriceString = catalog.GetValueOrDefault(id) }, availableToPurchase = catalog.ContainsKey(id) });
            // The listener is called before Initialize returns, unlike Unity IAP, which reports
            // initialization later.
            if (store.products.all.Any(p => p.availableToPurchase)) listener.OnInitialized(store, store);
            else listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public Store(IStoreListener listener) { this.listener = listener; }
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (approve) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
