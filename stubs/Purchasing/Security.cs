// Billing stand-in for Unity IAP (UnityEngine.Purchasing.Security): the receipt validator and the
// generated tangle classes. The tangles hold no key; the validator accepts only receipts that the
// stand-in store (StandInStore.cs) issued while it was set to pay.
using System;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }

        string productID { get; }

        DateTime purchaseDate { get; }
    }

    internal class StandInPurchaseReceipt : IPurchaseReceipt
    {
        public string transactionID { get; set; }

        public string productID { get; set; }

        public DateTime purchaseDate { get; set; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>
        /// Returns the receipt's contents when the stand-in store issued exactly this receipt;
        /// throws IAPSecurityException for anything else.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt))
            {
                throw new IAPSecurityException("Empty receipt");
            }

            string transactionId;
            try
            {
                transactionId = (string)JObject.Parse(unityIAPReceipt)["TransactionID"];
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("Malformed receipt: " + e.Message);
            }

            StandInStore.IssuedReceipt issued;
            if (transactionId == null || !StandInStore.IssuedTransactionIds.Contains(transactionId)
                || !StandInStore.issued.TryGetValue(transactionId, out issued) || issued.receipt != unityIAPReceipt)
            {
                throw new IAPSecurityException("Receipt was not issued by the store");
            }

            return new IPurchaseReceipt[]
            {
                new StandInPurchaseReceipt
                {
                    transactionID = transactionId,
                    productID = issued.productId,
                    purchaseDate = issued.purchaseDate
                }
            };
        }
    }

    /// <summary>
    /// Generated class in a real project; here it holds no key.
    /// </summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Encoding.UTF8.GetBytes("stand-in");
        }
    }

    /// <summary>
    /// Generated class in a real project; here it holds no certificate.
    /// </summary>
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return Encoding.UTF8.GetBytes("stand-in");
        }
    }
}
