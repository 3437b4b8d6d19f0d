using GallaNix.Models.Enums;
using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GallaNix.Infrastructure.Services
{
    public interface IBillingFacade
    {
        Task<IList<InAppBillingProduct>> GetProductsList(ItemType itemType, string[] purchaseNames);

        Task BuyAsync(ItemType itemType, string productName);

        Task RestoreAsync();

        Task CheckPurchasesAsync();

        ApplicationStateEnum GetApplicationState();

        bool IsActive(string productId);
    }
}
