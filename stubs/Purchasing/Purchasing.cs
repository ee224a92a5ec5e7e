// Stand-in for Unity IAP (UnityEngine.Purchasing) and the store behind it: it initializes the
// products it is given, with the local price its own price list holds (as a store's console does),
// and answers every purchase unpaid (failed), unless a
// test's own call to BillingStandIn.AnswerPaid(true) has set it to pay; then it completes the
// purchase with a receipt and a new transaction id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class BillingStandIn
    {
        internal static bool paid;
        /// <summary>For tests only: from now on purchases are paid (true) or declined (false).</summary>
        public static void AnswerPaid(bool pay) { paid = pay; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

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

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] others) { return new ConfigurationBuilder(); }
        /// <summary>
        /// The product type is dropped here, where Unity IAP keeps it on the ProductDefinition it
        /// adds.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    class StoreController : IStoreController, IExtensionProvider
    {
        internal IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();
        public void InitiatePurchase(Product product)
        {
            EngineHost.Print("Billing: purchase " + product.definition.id + (BillingStandIn.paid ? " paid" : " unpaid"));
            EngineHost.NextFrame(() =>
            {
                if (!BillingStandIn.paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                // The result of ProcessPurchase is ignored here. In Unity IAP a Pending result
                // keeps the purchase open so it is delivered again.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store's price list: product id, price in US dollars.</summary>
        static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>
        {
            { "energy_small", 0.99m }, { "energy_medium", 2.99m }, { "energy_large", 6.99m }
        };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController { listener = listener };
            foreach (ProductDefinition d in builder.products)
            {
                var product = new Product { definition = d };
                // A product missing from the price list keeps empty metadata and still counts as
                // available to purchase. A real store leaves a product it does not know out of
                // sale, with availableToPurchase false.
                if (prices.TryGetValue(d.id, out decimal price))
                    product.metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = "USD", localizedPriceString = "$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                controller.products.list.Add(product);
            }
            EngineHost.NextFrame(() => listener.OnInitialized(controller, controller));
        }
    }
}
