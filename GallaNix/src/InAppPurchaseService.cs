using System;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace GallaNix
{
    public class InAppPurchaseService
    {
        private static InAppPurchaseService _instance;

        public static InAppPurchaseService Instance
        {
            // The instance is created on first access.
            get { return _instance ?? (_instance = new InAppPurchaseService()); }
        }

        public async Task<bool> PurchaseProductAsync(string sku)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync();

                if (connected)
                {
                    // A null purchase is treated as a cancelled transaction. Only the Purchased
                    // state returns true; any other state falls through to false.
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(sku, ItemType.InAppPurchase, payload: "AppID");

                    if (purchase == null)
                    {
                        await Shell.Current.DisplayAlert("Alert", "Transaction cancelled", "OK");
                    }
                    else
                    {
                        if (purchase.State == PurchaseState.Purchased)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (InAppBillingPurchaseException)
            {
                await Shell.Current.DisplayAlert("Error", "No Plan Selected. Please try in other category", "OK");
            }
            finally
            {
                // Runs on every path, including a failed connection and a caught exception.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return false;
        }

        /// <summary>
        /// The caller chooses the item type here. Any exception returns false without an alert.
        /// </summary>
        public async Task<bool> PurchaseProductAsync(string sku, ItemType itemType)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync();

                if (connected)
                {
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(sku, itemType, payload: "AppID");

                    if (purchase == null)
                    {
                        await Shell.Current.DisplayAlert("Error", "No Plan Selected. Please try in other category", "OK");
                    }

                    // A null purchase yields false through the null-conditional check.
                    return purchase?.State == PurchaseState.Purchased;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return false;
        }
    }
}
