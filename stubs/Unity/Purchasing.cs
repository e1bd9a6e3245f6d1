// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers every purchase unpaid
// (OnPurchaseFailed with PaymentDeclined, on the frame loop). Only a test's own call to
// StoreStandIn.PayNextPurchase() makes the next purchase pay (ProcessPurchase with its Product).
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductCollection
    {
        internal Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            Product product;
            return byId.TryGetValue(id, out product) ? product : null;
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.byId[id] = new Product { definition = new ProductDefinition { id = id } };
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn store = new StoreStandIn { listener = listener, products = builder.products };
            // Initialization always succeeds here, on the frame loop; real Unity IAP can instead
            // report an initialization failure to the listener.
            Engine.Post(() => listener.OnInitialized(store));
        }
    }

    public class StoreStandIn : IStoreController
    {
        private static int payNext;

        internal IStoreListener listener;

        public ProductCollection products { get; internal set; }

        /// <summary>
        /// For tests only: the next purchase succeeds.
        /// </summary>
        public static void PayNextPurchase()
        {
            Interlocked.Exchange(ref payNext, 1);
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("Store stand-in: purchase of " + product.definition.id);
            bool paid = Interlocked.Exchange(ref payNext, 0) == 1;
            Engine.Post(() => {
                // The PurchaseProcessingResult returned here is ignored; Unity IAP uses it to
                // decide whether the transaction is finished.
                if (paid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }
    }
}
