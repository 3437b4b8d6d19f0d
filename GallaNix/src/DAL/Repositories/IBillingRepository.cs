using GallaNix.DAL.Models.Billing;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Lookups and removal key on the product id string.
    /// </summary>
    public interface IBillingRepository
    {
        void AddOrUpdate(PurchaseDb purchase);

        void Remove(string productId);

        PurchaseDb GetByProductId(string productId);

        PurchaseDb GetPendingPurchase();

        void ClearAll();

        void ClearAll(int itemType);

        PurchaseDb[] GetAll();

        bool HasAny();
    }
}
