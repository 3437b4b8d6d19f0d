// Stand-in for Plugin.InAppBilling: the test-only door to the stand-in store.
//
// The store answers unpaid: it holds no purchase and PurchaseAsync never succeeds. The only way a
// purchase comes to exist is a test calling BillingStandIn.AddPurchase; the app never calls this
// class. The app then finds the purchase through GetPurchasesAsync (restore or check).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// Stand-in only, for tests: the purchases the stand-in store holds.
    /// </summary>
    public static class BillingStandIn
    {
        private static readonly List<(ItemType Type, InAppBillingPurchase Purchase)> Purchases =
            new List<(ItemType, InAppBillingPurchase)>();

        /// <summary>
        /// Makes the store hold a purchase of the product, with a new token and the current time.
        /// </summary>
        public static InAppBillingPurchase AddPurchase(string productId, ItemType itemType,
            PurchaseState state = PurchaseState.Purchased)
        {
            var purchase = new InAppBillingPurchase
            {
                ProductId = productId,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                State = state,
                TransactionDateUtc = DateTime.UtcNow
            };

            lock (Purchases)
            {
                Purchases.Add((itemType, purchase));
            }

            return purchase;
        }

        /// <summary>
        /// Removes every purchase, back to the unpaid store.
        /// </summary>
        public static void Clear()
        {
            lock (Purchases)
            {
                Purchases.Clear();
            }
        }

        internal static InAppBillingPurchase[] GetPurchases(ItemType itemType)
        {
            lock (Purchases)
            {
                return Purchases.Where(x => x.Type == itemType).Select(x => x.Purchase).ToArray();
            }
        }

        internal static bool HasToken(string purchaseToken)
        {
            lock (Purchases)
            {
                return Purchases.Any(x => x.Purchase.PurchaseToken == purchaseToken);
            }
        }
    }
}
