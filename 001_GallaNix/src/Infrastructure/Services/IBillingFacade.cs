using GallaNix.DAL.Models.Billing;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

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
