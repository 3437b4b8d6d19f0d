using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.DAL.Models.Billing;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using Xamarin.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Services
{
    /// <summary>
    /// Bridges the store plugin and the local purchase repository. Each store method connects, does
    /// its work and disconnects in finally. App state and IsActive read only the local records, so
    /// they change only after a buy, restore or check has written them.
    /// </summary>
    public sealed class BillingFacade : IBillingFacade
    {
        /// <summary>
        /// Local marker for a payment still awaiting completion. It must differ from
        /// (int)PurchaseState.Purchased, or pending rows would count as bought in
        /// GetApplicationState and IsActive.
        /// </summary>
        private const int LocalPendingState = 1;

        private readonly IBillingRepository _billingRepository;
        private readonly IAnalyticsService _analytics;
        private readonly ICrashlytics _crashlytics;

        public BillingFacade(IBillingRepository billingRepository,
            IAnalyticsService analytics,
            ICrashlytics crashlytics)
        {
            _billingRepository = billingRepository;
            _analytics = analytics;
            _crashlytics = crashlytics;
        }

        /// <summary>
        /// Returns an empty list when the store cannot connect, returns null or throws. Errors go
        /// to Crashes directly and no popup is shown.
        /// </summary>
        public async Task<IList<InAppBillingProduct>> GetProductsList(ItemType itemType, string[] purchaseNames)
        {
            var purchases = new List<InAppBillingProduct>();
            try
            {
                var billing = CrossInAppBilling.Current;
                if (await billing.ConnectAsync())
                {
                    var productsResult = await billing.GetProductInfoAsync(itemType, purchaseNames);
                    purchases.AddRange(productsResult ?? Array.Empty<InAppBillingProduct>());
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs even when ConnectAsync returned false or threw.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return purchases;
        }

        public async Task BuyAsync(ItemType itemType, string productName)
        {
            try
            {
                // Tracked before connecting, so attempts that fail to connect are counted too.
                _analytics.TrackEvent(AnalyticEvents.StartPurchaseProcess);
                var billing = CrossInAppBilling.Current;
                if (await billing.ConnectAsync())
                {
                    switch (itemType)
                    {
                        case ItemType.InAppPurchase:
                            _analytics.TrackEvent(AnalyticEvents.BeginInAppPurchase);
                            break;

                        case ItemType.Subscription:
                            _analytics.TrackEvent(AnalyticEvents.BeginSubscriptionPurchase);
                            break;
                    }

                    var purchaseFromStore = await billing.PurchaseAsync(productName, itemType, null, null);
                    var isValid = false;
                    // A null store result leaves isValid false, so nothing is saved;
                    // purchaseFromStore is therefore non-null wherever isValid is true.
                    if (purchaseFromStore != null)
                    {
                        // Only iOS verifies the token, passing an empty second argument; other
                        // platforms take the store result as valid.
                        if (Device.RuntimePlatform == nameof(Device.iOS))
                        {
                            isValid = await DependencyService
                                .Get<IInAppBillingVerifyPurchase>()
                                .VerifyPurchase(purchaseFromStore.PurchaseToken, string.Empty);

                            _analytics.TrackEvent(AnalyticEvents.EndValidation, new Dictionary<string, string>
                            {
                                {"isValid", isValid.ToString()}
                            });
                        }
                        else
                        {
                            isValid = true;
                        }
                    }


                    if (isValid)
                    {
                        PurchaseDb? purchaseToSave = null;
                        // Pending and Deferred are saved alike with LocalPendingState, for
                        // CheckPurchasesAsync to settle later; any other state saves nothing.
                        switch (purchaseFromStore.State)
                        {
                            case PurchaseState.Purchased:
                                purchaseToSave = await ProcessPurchasedProductAsync(productName, itemType, purchaseFromStore);
                                break;

                            case PurchaseState.Deferred:
                                purchaseToSave = await ProcessPendingProductAsync(productName, itemType);
                                break;

                            case PurchaseState.Pending:
                                purchaseToSave = await ProcessPendingProductAsync(productName, itemType);
                                break;
                        }

                        if (purchaseToSave != null)
                        {
                            if (itemType == ItemType.Subscription)
                            {
                                purchaseToSave.TransactionDate = purchaseFromStore.TransactionDateUtc;
                            }

                            // The repository runs on a worker thread, here and below.
                            await Task.Run(() => { _billingRepository.AddOrUpdate(purchaseToSave); });

                            _analytics.TrackEvent(AnalyticEvents.EndPurchaseProcess);
                        }
                    }
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                _crashlytics.TrackError(ex);
                await PopupHelper.ShowErrorAsync(LocalizedResources.InAppBilling_Buy_Fail);
            }
            catch (Exception ex)
            {
                _crashlytics.TrackError(ex);
                await PopupHelper.ShowErrorAsync(LocalizedResources.Error_Common);
            }
            finally
            {
                // Application state is refreshed on every exit, failures included, so it reflects
                // whatever was saved.
                await CrossInAppBilling.Current.DisconnectAsync();

                //don't wait async result
                App.UpdateApplicationStateAsync();
            }
        }

        public async Task RestoreAsync()
        {
            try
            {
                var billing = CrossInAppBilling.Current;
                if (await billing.ConnectAsync())
                {
                    // Local records are wiped before the store is queried. If a later call throws,
                    // the repository stays empty until the next restore or check.
                    await Task.Run(() => { _billingRepository.ClearAll(); });

                    var restoredInAppBillingPurchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                    // In-app purchases are restored before subscriptions; each call can show its
                    // own success popup.
                    await ProcessRestoredPurchases(restoredInAppBillingPurchases, ItemType.InAppPurchase);

                    var restoredSubscriptionPurchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                    await ProcessRestoredPurchases(restoredSubscriptionPurchases, ItemType.Subscription);
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                _crashlytics.TrackError(ex);
                await PopupHelper.ShowErrorAsync(LocalizedResources.InAppBilling_Restore_Fail);
            }
            catch (Exception ex)
            {
                _crashlytics.TrackError(ex);
                await PopupHelper.ShowErrorAsync(LocalizedResources.Error_Common);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();

                //don't wait async result
                App.UpdateApplicationStateAsync();
            }
        }

        /// <summary>
        /// Failures here are only tracked; no popup is shown.
        /// </summary>
        public async Task CheckPurchasesAsync()
        {
            try
            {
                var billing = CrossInAppBilling.Current;
                if (await billing.ConnectAsync())
                {
                    var activeInAppBillingPurchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                    await CheckPurchasesImplementation(activeInAppBillingPurchases, ItemType.InAppPurchase);

                    var activeSubsPurchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                    await CheckPurchasesImplementation(activeSubsPurchases, ItemType.Subscription);
                }
            }
            catch (Exception ex)
            {
                _crashlytics.TrackError(ex);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();

                //don't wait async result
                App.UpdateApplicationStateAsync();
            }
        }

        /// <summary>
        /// Reconciles local records of one item type with the store. For a purchased item, a local
        /// pending row is acknowledged and promoted, or removed if acknowledgement fails. A missing
        /// row is added and a purchased row is left alone. Canceled or refunded rows are removed;
        /// other states are ignored.
        /// </summary>
        private async Task CheckPurchasesImplementation(IEnumerable<InAppBillingPurchase> activePurchases,
            ItemType itemType)
        {
            if (activePurchases?.Any() == true)
            {
                // Loaded once for the loop and holds every item type; rows are matched by
                // ProductId only.
                var localPurchases = await Task.Run(() => _billingRepository.GetAll());
                foreach (var storePurchase in activePurchases)
                {
                    switch (storePurchase.State)
                    {
                        case PurchaseState.Purchased:
                            var existedLocalPurchase = localPurchases.FirstOrDefault(x => x.ProductId == storePurchase.ProductId);

                            if (existedLocalPurchase != null)
                            {
                                if (existedLocalPurchase.PurchaseState == LocalPendingState)
                                {
                                    var acknowledgePurchaseAsync = await CrossInAppBilling.Current.AcknowledgePurchaseAsync(storePurchase.PurchaseToken);
                                    if (acknowledgePurchaseAsync)
                                    {
                                        existedLocalPurchase.PurchaseState = (int)PurchaseState.Purchased;
                                        await Task.Run(() => { _billingRepository.AddOrUpdate(existedLocalPurchase); });
                                    }
                                    else
                                    {
                                        await Task.Run(() => { _billingRepository.Remove(storePurchase.ProductId); });
                                    }
                                }
                            }
                            else //check new purchases after cancel trial period for subscription
                            {
                                // Added without acknowledgement, unlike a pending row becoming
                                // purchased.
                                var newPurchase = new PurchaseDb
                                {
                                    ProductId = storePurchase.ProductId,
                                    PurchaseState = (int)PurchaseState.Purchased,
                                    PurchaseType = (int)itemType,
                                };

                                if (itemType == ItemType.Subscription)
                                {
                                    newPurchase.TransactionDate = storePurchase.TransactionDateUtc;
                                }

                                await Task.Run(() => { _billingRepository.AddOrUpdate(newPurchase); });
                            }
                            break;

                        case PurchaseState.Canceled:
                        case PurchaseState.Refunded:
                            await Task.Run(() => { _billingRepository.Remove(storePurchase.ProductId); });
                            break;
                    }
                }
            }
            else
            {
                //clear all purchases if system don't have any actual purchases
                //it means that some purchases was remove any way
                await Task.Run(() => { _billingRepository.ClearAll((int)itemType); });
            }
        }

        /// <summary>
        /// Reads only local records, synchronously. The subscription is consulted only when no
        /// full-version row exists, so a pending full-version row hides an active subscription.
        /// </summary>
        public ApplicationStateEnum GetApplicationState()
        {
            var result = ApplicationStateEnum.Trial;
            var inAppBilling = _billingRepository.GetByProductId(BillingNames.SleepTrackerFullVersionNew) 
                               ?? _billingRepository.GetByProductId(BillingNames.SubscriptionMonth1);
            if (inAppBilling is {PurchaseState: (int) PurchaseState.Purchased})
            {
                result = ApplicationStateEnum.Full;
            }
            
            if (result == ApplicationStateEnum.Trial)
            {
                // Counts within an hour after LastAdvDate, in local time: from 10:15 the app stays
                // TemporaryFull until 11:15. A LastAdvDate in the future gives a negative span and
                // also counts.
                if ((DateTime.Now - AppSettings.LastAdvDate).TotalHours < 1)
                {
                    result = ApplicationStateEnum.TemporaryFull;
                }
            }

            return result;
        }

        /// <summary>
        /// False both for a missing product and for a pending one.
        /// </summary>
        public bool IsActive(string productId)
        {
            var result = false;
            var purchase = _billingRepository.GetByProductId(productId);
            if (purchase != null)
            {
                result = purchase.PurchaseState == (int) PurchaseState.Purchased;
            }

            return result;
        }

        private async Task ProcessRestoredPurchases(IEnumerable<InAppBillingPurchase> inAppBillingPurchases, ItemType itemType)
        {
            // A null list saves nothing and shows no popup.
            if (inAppBillingPurchases == null)
                return;

            var hasRestored = false;
            foreach (var purchase in inAppBillingPurchases)
            {
                PurchaseDb? purchaseToSave = null;
                switch (purchase.State)
                {
                    case PurchaseState.Purchased:
                        var productName = purchase.ProductId;
                        // Old and new full-version ids are both saved under the new id, the one
                        // GetApplicationState looks up.
                        if (purchase.ProductId == BillingNames.SleepTrackerFullVersionNew ||
                            purchase.ProductId == BillingNames.SleepTrackerFullVersionOld)
                        {
                            productName = BillingNames.SleepTrackerFullVersionNew;
                        }

                        purchaseToSave = new PurchaseDb
                        {
                            ProductId = productName,
                            PurchaseState = (int)PurchaseState.Purchased,
                            PurchaseType = (int)itemType
                        };
                        break;
                    case PurchaseState.Pending:
                    case PurchaseState.Deferred:
                        purchaseToSave = new PurchaseDb
                        {
                            ProductId = purchase.ProductId,
                            PurchaseState = LocalPendingState,
                            PurchaseType = (int)itemType
                        };
                        break;
                }

                if (purchaseToSave != null)
                {
                    if (itemType == ItemType.Subscription)
                    {
                        purchaseToSave.TransactionDate = purchase.TransactionDateUtc;
                    }

                    // Set for pending rows too, so the success popup also appears when only
                    // pending purchases were restored.
                    hasRestored = true;

                    await Task.Run(() => { _billingRepository.AddOrUpdate(purchaseToSave); });
                }
            }

            if (hasRestored)
            {
                await PopupHelper.ShowSuccessAsync(LocalizedResources.InAppBilling_Restore_Success);
            }
        }

        /// <summary>
        /// Only builds the row and warns the user; the caller saves it.
        /// </summary>
        private static async Task<PurchaseDb> ProcessPendingProductAsync(string productName, ItemType itemType)
        {
            var purchaseToSave = new PurchaseDb
            {
                ProductId = productName,
                PurchaseState = LocalPendingState,
                PurchaseType = (int)itemType
            };
            await PopupHelper.ShowWarningAsync(LocalizedResources.InAppBilling_WaitingForPayment);

            return purchaseToSave;
        }

        private static async Task<PurchaseDb?> ProcessPurchasedProductAsync(string productName,
            ItemType itemType,
            InAppBillingPurchase purchaseFromStore)
        {
            PurchaseDb? result = null;
            // Acknowledged before anything is saved; on failure nothing is saved and a generic
            // error is shown. Each popup is awaited before the caller saves.
            var purchaseStatus = await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchaseFromStore.PurchaseToken);

            if (purchaseStatus)
            {
                result = new PurchaseDb
                {
                    ProductId = productName,
                    PurchaseState = (int)PurchaseState.Purchased,
                    PurchaseType = (int)itemType
                };
                await PopupHelper.ShowSuccessAsync(LocalizedResources.InAppBilling_Buy_Success);
            }
            else
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.Error_Common);
            }

            return result;
        }
    }
}
