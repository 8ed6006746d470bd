// Billing stand-in for Unity IAP: the store behind UnityPurchasing. It initialises with the products
// it was given and answers every purchase unpaid (OnPurchaseFailed) unless a test has set
// StandInStore.PayNextPurchases; then it issues a receipt and calls ProcessPurchase. It holds no
// store key. Answers come on a later frame through a hidden helper object.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        /// <summary>
        /// Off by default: purchases are declined. Only a test sets it; while true, every purchase
        /// is paid and gets a receipt the validator accepts.
        /// </summary>
        public static bool PayNextPurchases = false;

        /// <summary>
        /// Transaction ids of the receipts issued while paying was set.
        /// </summary>
        public static readonly HashSet<string> IssuedTransactionIds = new HashSet<string>();

        /// <summary>
        /// Product ids passed to ConfirmPendingPurchase, in order.
        /// </summary>
        public static readonly List<string> ConfirmedPurchases = new List<string>();

        internal class IssuedReceipt
        {
            public string receipt;
            public string productId;
            public DateTime purchaseDate;
        }

        internal static readonly Dictionary<string, IssuedReceipt> issued = new Dictionary<string, IssuedReceipt>();

        private static int transactionCount;

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata(PriceFor(definition.id))));
            }

            StandInStoreRunner.Later(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var controller = new StandInStoreController(listener, new ProductCollection(products));
                listener.OnInitialized(controller, new StandInExtensionProvider());
            });
        }

        /// <summary>
        /// A plain price made from the id: "$0.99" to "$9.99" by the sum of its characters.
        /// </summary>
        private static string PriceFor(string id)
        {
            int sum = 0;
            foreach (char c in id ?? string.Empty)
            {
                sum += c;
            }
            return "$" + (sum % 10) + ".99";
        }

        internal static string IssueReceipt(Product product)
        {
            transactionCount++;
            string transactionId = "STAND-IN." + transactionCount.ToString("D4") + "-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            DateTime now = DateTime.UtcNow;
            string store = (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
                ? AppleAppStore.Name
                : GooglePlay.Name;
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "productId", product.definition.id },
                { "purchaseTime", new DateTimeOffset(now).ToUnixTimeMilliseconds() },
                { "issuer", "stand-in store" }
            });
            string receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", store },
                { "TransactionID", transactionId },
                { "Payload", payload }
            });

            IssuedTransactionIds.Add(transactionId);
            issued[transactionId] = new IssuedReceipt { receipt = receipt, productId = product.definition.id, purchaseDate = now };
            return receipt;
        }
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener listener;

        public StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        public void InitiatePurchase(Product product)
        {
            bool paying = StandInStore.PayNextPurchases;
            StandInStoreRunner.Later(() =>
            {
                if (product == null || !product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!paying)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = StandInStore.IssueReceipt(product);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            StandInStore.ConfirmedPurchases.Add(product == null ? null : product.definition.id);
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T extension)
            {
                return extension;
            }
            return default(T);
        }

        /// <summary>
        /// Nothing to restore: answers false.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            StandInStoreRunner.Later(() =>
            {
                if (callback != null)
                {
                    callback(false);
                }
            });
        }
    }

    /// <summary>
    /// Hidden helper that runs the store's answers on a later frame.
    /// </summary>
    internal class StandInStoreRunner : MonoBehaviour
    {
        private static StandInStoreRunner runner;

        internal static void Later(Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("[Unity IAP stand-in]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<StandInStoreRunner>();
            }
            runner.StartCoroutine(NextFrame(action));
        }

        private static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
