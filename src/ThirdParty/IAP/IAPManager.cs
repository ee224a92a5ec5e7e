/*
 * Connects the game's bank to Unity IAP through one lazily made object that is also its own store
 * listener. Init registers each product id as a consumable and starts Unity's initialization.
 * OnInitialized keeps the store controller, which BuyConsumable and GetProductLocalizedPriceString
 * need, and both initialization callbacks report through OnInAppPurchaseInitialized. Each purchase
 * ends in either ProcessPurchase, which passes on the id, receipt and transaction id, or
 * OnPurchaseFailed, which passes a message and whether the player should see it.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace ThirdParty.IAP
{
    /// <summary>
    /// Wraps Unity IAP for the bank: Init registers the products (once; later calls answer at once),
    /// BuyConsumable starts a purchase and the store's answer comes back through the events.
    /// </summary>
    public class IAPManager : IStoreListener
    {
        private static IAPManager _instance;
        private IStoreController storeController;
        /// <summary>
        /// This flag is true from the start of Unity's initialization until either store callback
        /// runs. A second Init in that time starts nothing and raises no event; its caller hears
        /// only from OnInitialized or OnInitializeFailed.
        /// </summary>
        private bool initializing;

        public event Action<bool> OnInAppPurchaseInitialized;
        public event Action<string, string, string> OnInAppPurchaseSuccessful;
        public event Action<string, bool> OnInAppPurchaseFailed;

        private IAPManager()
        {
        }

        public static IAPManager SharedInstance
        {
            get
            {
                if (_instance == null)
                    _instance = new IAPManager();
                return _instance;
            }
        }

        public void Init(List<string> productIds)
        {
            if (storeController != null)
            {
                // Already initialized: listeners added since still hear about it.
                if (OnInAppPurchaseInitialized != null)
                    OnInAppPurchaseInitialized(true);
                return;
            }
            if (initializing)
                return;

            initializing = true;
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string id in productIds)
                builder.AddProduct(id, ProductType.Consumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyConsumable(string productId)
        {
            Product product = storeController != null ? storeController.products.WithID(productId) : null;
            // The failure event fires at once, with true so the player is told, in three cases:
            // before initialization, for an id the store does not know, or for a product that
            // cannot be sold.
            if (product == null || !product.availableToPurchase)
            {
                if (OnInAppPurchaseFailed != null)
                    OnInAppPurchaseFailed("Product " + productId + " is not available for purchase", true);
                return;
            }
            storeController.InitiatePurchase(product);
        }

        /// <summary>
        /// Empty before the store has initialized or for an unknown product.
        /// </summary>
        public string GetProductLocalizedPriceString(string productId)
        {
            Product product = storeController != null ? storeController.products.WithID(productId) : null;
            return product != null ? product.metadata.localizedPriceString : string.Empty;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            initializing = false;
            storeController = controller;
            if (OnInAppPurchaseInitialized != null)
                OnInAppPurchaseInitialized(true);
        }

        /// <summary>
        /// storeController stays null and initializing is cleared, so the next Init starts the
        /// whole initialization again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            initializing = false;
            if (OnInAppPurchaseInitialized != null)
                OnInAppPurchaseInitialized(false);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            if (OnInAppPurchaseSuccessful != null)
                OnInAppPurchaseSuccessful(product.definition.id, product.receipt, product.transactionID);
            // Complete tells Unity IAP that the purchase is finished as soon as listeners have
            // been told, so it is not delivered to ProcessPurchase again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A purchase the player cancelled is not reported as an error to them.
            if (OnInAppPurchaseFailed != null)
                OnInAppPurchaseFailed("Purchase of " + product.definition.id + " failed: " + failureReason, failureReason != PurchaseFailureReason.UserCancelled);
        }
    }
}
