// Stand-in for Unity IAP (UnityEngine.Purchasing). No app store is here: the store initializes
// with no product for sale, so a real-money item is not found and nothing is paid; a purchase
// started anyway is answered as failed.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; set; }
        public ProductMetadata metadata { get; set; }
        public bool availableToPurchase { get; set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        public readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("UnityPurchasing: no app store, none of " + builder.products.Count + " products is for sale");
            Store store = new Store { listener = listener };
            // OnInitialized runs inside Initialize, before that call returns, whereas the real
            // Unity IAP finishes initializing asynchronously and calls the listener later.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider
    {
        public IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();
        /// <summary>
        /// The failure reaches the listener at once, inside InitiatePurchase, and the product is
        /// passed back exactly as given, even when it is null.
        /// </summary>
        public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); }
    }
}
