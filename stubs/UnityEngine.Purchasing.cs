// Stands in for Unity IAP (UnityEngine.Purchasing): a billing service stand-in, not the real store, with only
// what IAPManager calls. It answers unpaid: Initialize reports the store ready, every purchase fails
// (OnPurchaseFailed), no product is owned (no receipt) and no price is known (empty localized price string).
// The answer to a purchase comes half a second later. Only a test's own call to StoreStandIn.MarkPaid makes a product paid: its purchase then succeeds
// (ProcessPurchase) and it is owned. Host.Reset drops the paid products.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PurchasingUnavailable }

    public enum InitializationFailureReason { PurchasingUnavailable }

    /// <summary>The test's side of the store stand-in. Not part of Unity IAP.</summary>
    public static class StoreStandIn
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        static StoreStandIn()
        {
            Host.Resetting += () => paid.Clear();
        }

        /// <summary>For tests only: the product counts as paid for, so buying it succeeds and it is owned.</summary>
        public static void MarkPaid(string productId) => paid.Add(productId);

        internal static bool IsPaid(string productId) => paid.Contains(productId);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        internal ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString => string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool hasReceipt => StoreStandIn.IsPaid(definition.id);
        internal Product(string id) { definition = new ProductDefinition(id); }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();
        internal ProductCollection(IEnumerable<string> ids)
        {
            foreach (var id in ids) all.Add(new Product(id));
        }

        /// <summary>Null when the id was not added to the builder.</summary>
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IExtensionProvider { }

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
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new StoreController(listener, new ProductCollection(builder.ids)), new Extensions());
        }
    }

    sealed class Extensions : IExtensionProvider { }

    sealed class StoreController : IStoreController
    {
        readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        /// <summary>The store's purchase dialog answers half a second later, as a phone's would.</summary>
        public void InitiatePurchase(Product product)
        {
            var dialog = new GameObject("StoreDialog").AddComponent<StoreDialog>();
            dialog.answer = () => Answer(product);
            dialog.due = Time.realtimeSinceStartup + 0.5f;
        }

        void Answer(Product product)
        {
            if (StoreStandIn.IsPaid(product.definition.id))
            {
                Host.Output.WriteLine($"[store] {product.definition.id}: paid");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                Host.Output.WriteLine($"[store] {product.definition.id}: purchase failed, no billing in this build");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
    }

    sealed class StoreDialog : MonoBehaviour
    {
        internal System.Action answer;
        internal float due;

        void Update()
        {
            if (Time.realtimeSinceStartup < due) return;
            Destroy(gameObject);
            answer();
        }
    }
}
