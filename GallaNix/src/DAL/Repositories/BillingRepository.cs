using System;
using System.Linq;
using GallaNix.DAL.Base;
using Xamarin.Core.Infrastructure.Container;
using Plugin.InAppBilling;
using SQLite;
using Xamarin.Core.Interfaces;
using GallaNix.DAL.Models.Billing;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores purchase records keyed by ProductId, keeping at most one row per product through
    /// AddOrUpdate.
    /// </summary>
    public sealed class BillingRepository : BaseRepository, IBillingRepository
    {
        public void AddOrUpdate(PurchaseDb purchase)
        {
            if (purchase == null)
            {
                return;
            }

            try
            {
                // Matches on ProductId rather than Id. An existing row's Id is copied onto the
                // incoming object, so Update overwrites that row instead of adding a duplicate.
                var loginResult = Db.Purchases.FirstOrDefault(x => x.ProductId == purchase.ProductId);
                if (loginResult == null)
                {
                    Db.Connection.Insert(purchase, typeof(PurchaseDb));
                }
                else
                {
                    purchase.Id = loginResult.Id;
                    Db.Connection.Update(purchase, typeof(PurchaseDb));
                }
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        /// <summary>
        /// Deletes every row with this product id, in case earlier inserts produced more than one.
        /// </summary>
        public void Remove(string productId)
        {
            try
            {
                var loginResults = Db.Purchases.Where(x => x.ProductId == productId).ToArray();
                foreach (var loginResult in loginResults)
                {
                    Db.Connection.Delete(loginResult);
                }
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        public PurchaseDb GetByProductId(string productId)
        {
            return Db.Purchases.FirstOrDefault(x => x.ProductId == productId);
        }

        public PurchaseDb GetPendingPurchase()
        {
            return Db.Purchases.FirstOrDefault(x => x.PurchaseState == (int)PurchaseState.Pending);
        }

        public void ClearAll()
        {
            Db.Connection.DeleteAll<PurchaseDb>();
        }
        
        /// <summary>
        /// Deletes only purchases of the given PurchaseType, leaving the rest.
        /// </summary>
        public void ClearAll(int itemType)
        {
            Db.Purchases.Delete(x => x.PurchaseType == itemType);
        }
        
        public PurchaseDb[] GetAll()
        {
            return Db.Purchases.ToArray();
        }

        public bool HasAny()
        {
            return Db.Purchases.Any();
        }

        public BillingRepository(DbContext db) : base(db)
        {
        }
    }
}
