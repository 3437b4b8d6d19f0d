// Stand-in for Plugin.InAppBilling: the billing service, its data types and its exception.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// Access to the platform's billing service.
    /// </summary>
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    /// <summary>
    /// The store calls the app makes.
    /// </summary>
    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType,
            IInAppBillingVerifyPurchase verifyPurchase = null, string obfuscatedAccountId = null);

        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    /// <summary>
    /// Checks a purchase's signed data (iOS, through DependencyService).
    /// </summary>
    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature);
    }

    /// <summary>
    /// The stand-in store: always reachable, lists every asked product, sells nothing.
    /// </summary>
    internal sealed class InAppBillingImplementation : IInAppBilling
    {
        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// One product per asked id, named by its id and priced at zero in the current culture's
        /// currency.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            var culture = CultureInfo.CurrentCulture;
            var currencyCode = culture.IsNeutralCulture || culture.Name.Length == 0
                ? RegionInfo.CurrentRegion.ISOCurrencySymbol
                : new RegionInfo(culture.Name).ISOCurrencySymbol;

            var products = productIds.Select(id => new InAppBillingProduct
            {
                ProductId = id,
                Name = id,
                Description = id,
                LocalizedPrice = 0m.ToString("C", culture),
                CurrencyCode = currencyCode
            }).ToArray();

            return Task.FromResult<IEnumerable<InAppBillingProduct>>(products);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(BillingStandIn.GetPurchases(itemType));
        }

        /// <summary>
        /// No payment can be made here, so every attempt ends as a purchase the user did not
        /// complete.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType,
            IInAppBillingVerifyPurchase verifyPurchase = null, string obfuscatedAccountId = null)
        {
            return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(
                PurchaseError.UserCancelled, $"The purchase of {productId} was not completed."));
        }

        /// <summary>
        /// Succeeds only for a purchase the store holds.
        /// </summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            return Task.FromResult(BillingStandIn.HasToken(purchaseToken));
        }
    }

    /// <summary>
    /// A product as the store lists it.
    /// </summary>
    public class InAppBillingProduct
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }

        public string CurrencyCode { get; set; }
    }

    /// <summary>
    /// A purchase as the store holds it.
    /// </summary>
    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public DateTime TransactionDateUtc { get; set; }
    }

    /// <summary>
    /// Kind of product. The app stores the value as an int.
    /// </summary>
    public enum ItemType
    {
        InAppPurchase = 0,
        Subscription = 1
    }

    /// <summary>
    /// State of a purchase. The app stores the value as an int, so the numbers are fixed.
    /// </summary>
    public enum PurchaseState
    {
        Purchased = 0,
        Canceled = 1,
        Refunded = 2,
        Deferred = 6,
        Pending = 9
    }

    /// <summary>
    /// Why a purchase failed.
    /// </summary>
    public enum PurchaseError
    {
        UserCancelled
    }

    /// <summary>
    /// Thrown when a purchase fails.
    /// </summary>
    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message)
            : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
