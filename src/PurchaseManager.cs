/*
 * Wraps Unity IAP for the game: InitializePurchasing registers sixteen consumable products and
 * passes this object to UnityPurchasing as the store listener. OnInitialized then stores the
 * returned controller and extension provider in static fields, and every other method checks them
 * through IsInitialized. BuyItem keeps one caller callback in onPurchaseFinish and starts a
 * purchase, whose outcome arrives later through ProcessPurchase or OnPurchaseFailed.
 * ProcessPurchase validates the receipt, reports price and currency to analytics and Firebase, and
 * sends each product id through PostPurchase, which turns known ids into a success callback. Start
 * begins initialization on its own when the component starts.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Singleton component that is also the IStoreListener, so Unity IAP calls its listener methods
/// back on this instance.
/// </summary>
public class PurchaseManager : GameObjectSingleton<PurchaseManager>, IStoreListener
{
    /// <summary>
    /// Outcome callback: true once a receipt validates and its product id is one of the registered
    /// ids; false for an invalid receipt, an unknown id or a store failure.
    /// </summary>
    public delegate void OnPurchaseFinish(bool success);

    /// <summary>
    /// Static, so the controller is shared by every instance of the component; it stays null until
    /// OnInitialized runs, and Start relies on that null to decide whether to initialize.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    public bool IsLoaded => IsInitialized();
    /// <summary>
    /// Holds only the callback from the most recent BuyItem, which replaces the previous one.
    /// Nothing here clears it after a result, so later ProcessPurchase calls, restored purchases
    /// included, also invoke the last callback given.
    /// </summary>
    private OnPurchaseFinish onPurchaseFinish;

    /// <summary>
    /// Returns the store's localized price text for a product id, or the literal "..." while
    /// initialization has not finished.
    /// </summary>
    public string GetProductPrice(string id)
    {
        if (IsInitialized())
        {
            return storeController.products.WithID(id).metadata.localizedPriceString;
        }

        return "...";
    }

    /// <summary>
    /// Returns at once if already initialized; otherwise builds the product catalog and starts
    /// asynchronous initialization, whose outcome arrives in OnInitialized or OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Every product is registered as Consumable, so each purchase is finished by
        // ProcessPurchase and the same product can be bought again.
        builder.AddProduct(Products.diamonds_099, ProductType.Consumable);
        builder.AddProduct(Products.diamonds_449, ProductType.Consumable);
        builder.AddProduct(Products.diamonds_999, ProductType.Consumable);
        builder.AddProduct(Products.diamonds_1999, ProductType.Consumable);
        builder.AddProduct(Products.diamonds_3999, ProductType.Consumable);
        builder.AddProduct(Products.diamonds_8999, ProductType.Consumable);
        builder.AddProduct(Products.e_diamonds_099, ProductType.Consumable);
        builder.AddProduct(Products.e_diamonds_449, ProductType.Consumable);
        builder.AddProduct(Products.e_diamonds_999, ProductType.Consumable);
        builder.AddProduct(Products.e_diamonds_1999, ProductType.Consumable);
        builder.AddProduct(Products.e_diamonds_3999, ProductType.Consumable);
        builder.AddProduct(Products.e_diamonds_8999, ProductType.Consumable);
        builder.AddProduct(Products.speical_package_01, ProductType.Consumable);
        builder.AddProduct(Products.chest_package_01, ProductType.Consumable);
        builder.AddProduct(Products.growth_package_01, ProductType.Consumable);
        builder.AddProduct(Products.growth_package_02, ProductType.Consumable);

        // Initialization is asynchronous; IsInitialized stays false until OnInitialized sets both
        // static fields.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Stores the callback before starting the purchase, because ProcessPurchase or
    /// OnPurchaseFailed read onPurchaseFinish only later. If the store is not ready or the product
    /// is unavailable, BuyProductID only logs and the callback is never invoked.
    /// </summary>
    public void BuyItem(string itemId, OnPurchaseFinish onPurchaseFinish = null)
    {
        this.onPurchaseFinish = onPurchaseFinish;
        BuyProductID(itemId);
    }

    /// <summary>
    /// Restores earlier purchases only on iPhone and macOS players, through the Apple extension;
    /// each restored transaction is delivered to ProcessPurchase in the same way as a new purchase.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) =>
            {
                Debug.Log(
                    "RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                // The first phase of restoration. If no more responses are received on ProcessPurchase then
                // no purchases are available to be restored.
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    #region IStoreListener

    /// <summary>
    /// Called by Unity IAP when initialization succeeds; setting both fields here is what lets
    /// GetProductPrice, BuyItem and RestorePurchases go past their IsInitialized checks.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    /// <summary>
    /// Only logs: both static fields stay null and nothing here retries, so later buys and price
    /// lookups take their not-initialized paths.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Validation uses the Google Play and Apple tangle data together with the app identifier. On
    /// success, every receipt in the result goes through PostPurchase and then the analytics calls;
    /// on IAPSecurityException the callback receives false. Either way the method returns Complete,
    /// so the store treats the transaction as finished and does not deliver it again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: Product: '{0}'", args.purchasedProduct.definition.id));

        // Validate Receipt

        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");

            // A validated result can hold several receipt entries, and each one runs PostPurchase,
            // so the callback may be invoked more than once for a single purchase.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                PostPurchase(productReceipt.productID);
                // Price and currency come from the store metadata for the receipt's product id,
                // not from the receipt itself; the decimal localizedPrice is turned into text.
                var purchasePrice = storeController.products.WithID(productReceipt.productID).metadata
                    .localizedPrice.ToString();
                var purchaseCurrencyCode = storeController.products.WithID(productReceipt.productID).metadata
                    .isoCurrencyCode;
                AnalyticsManager.PurchaseDia(purchasePrice,
                    purchaseCurrencyCode, productReceipt.productID);

                GameObjectSingleton<FirebaseManager>.Instance.PurchaseLogEvent(
                    purchasePrice,
                    productReceipt.transactionID,
                    productReceipt.productID,
                    purchaseCurrencyCode);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");

            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(false);
            }
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Passes false to the current callback; the log shows the store-specific id rather than the
    /// general product id.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        onPurchaseFinish?.Invoke(false);
    }

    #endregion

    #region private

    /// <summary>
    /// The null check is against the static controller, so if another instance has already
    /// initialized the store, this one does not initialize it again.
    /// </summary>
    protected void Start()
    {
        // If we haven"t set up the Unity Purchasing reference
        if (storeController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return storeController != null && storeExtensionProvider != null;
    }

    /// <summary>
    /// Looks up the product by its general id in the controller's catalog. An unknown id or an
    /// unavailable product only logs and leaves onPurchaseFinish uncalled.
    /// </summary>
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing
            // system"s products collection.
            Product product = storeController.products.WithID(productId);

            // If the look up found a product for this device"s store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                storeController.InitiatePurchase(product, plcode);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log(
                    "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Passed as the payload argument of the InitiatePurchase call in BuyProductID.
    /// </summary>
    private string plcode = "jasldkfjlaksdfjlaskdf";

    /// <summary>
    /// Maps a purchased product id to a callback result using ordinal, case-sensitive comparisons.
    /// Each of the sixteen ids registered in InitializePurchasing gives true; any other id logs and
    /// gives false. This chain must list the same ids as InitializePurchasing, or a validated
    /// purchase of an unlisted product reports false.
    /// </summary>
    private void PostPurchase(string id)
    {
        if (string.Equals(id, Products.diamonds_099, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.diamonds_449, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.diamonds_999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.diamonds_1999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.diamonds_3999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.diamonds_8999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.e_diamonds_099, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.e_diamonds_449, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.e_diamonds_999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.e_diamonds_1999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.e_diamonds_3999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.e_diamonds_8999, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.speical_package_01, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.chest_package_01, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.growth_package_01, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else if (string.Equals(id, Products.growth_package_02, StringComparison.Ordinal))
        {
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(true);
            }
        }
        else
        {
            // Reached for any id outside the sixteen; the receipt was valid, yet the callback
            // still receives false.
            Debug.Log(string.Format("ProcessPurchase: FAIL"));

            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(false);
            }
        }
    }

    #endregion
}
