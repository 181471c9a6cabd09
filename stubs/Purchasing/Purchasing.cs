// Stand-in for Unity IAP (UnityEngine.Purchasing): a store holding the products asked for, where every purchase goes unpaid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public interface IPurchasingModule
    {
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

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
        public string storeSpecificId => id;
    }

    // Prices as Unity IAP's fake store gives them outside a real store.
    public class ProductMetadata
    {
        public string localizedPriceString => "$0.01";
        public decimal localizedPrice => 0.01m;
        public string isoCurrencyCode => "USD";
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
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

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Test-only switch (internal, visible to Game.Tests): when true, purchases are paid with a valid receipt.
        internal static bool PurchasesPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener);
            foreach (ProductDefinition definition in builder.products)
            {
                store.products.all.Add(new Product(definition));
            }
            listener.OnInitialized(store, store);
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product, string payload)
        {
            // Unless a test sets PurchasesPaid, every purchase fails with PaymentDeclined where a
            // real store would take payment; when paid, the result of ProcessPurchase is ignored,
            // so a purchase left pending is never delivered again as a real store would.
            if (!UnityPurchasing.PurchasesPaid)
            {
                Debug.Log("[IAP] purchase of " + product.definition.id + " declined: no payment here");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = Security.CrossPlatformValidator.Issue(product.definition.id);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Reports success at once without replaying any purchase to ProcessPurchase, unlike
            // the Apple store, which re-delivers restored purchases.
            callback(true);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    // Accepts only the receipts the stand-in store issued.
    public class CrossPlatformValidator
    {
        static readonly Dictionary<string, Receipt> issued = new Dictionary<string, Receipt>();

        /// <summary>
        /// Keys and bundle id are ignored; Validate only checks that the receipt text is one Issue
        /// produced in this process, instead of verifying store signatures.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        internal static string Issue(string productId)
        {
            Receipt r = new Receipt { productID = productId, transactionID = Guid.NewGuid().ToString("N") };
            string text = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + r.transactionID + "\",\"Payload\":\"" + productId + "\"}";
            issued[text] = r;
            return text;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt == null || !issued.TryGetValue(unityIAPReceipt, out Receipt r))
            {
                throw new IAPSecurityException();
            }
            return new IPurchaseReceipt[] { r };
        }

        class Receipt : IPurchaseReceipt
        {
            public string productID { get; set; }
            public string transactionID { get; set; }
        }
    }
}
