using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Infrastructure;
using GallaNix.DAL.Repositories;
using Xamarin.Core.Infrastructure.Container;
using GallaNix.Infrastructure.Services;
using Xamarin.Core.Interfaces;
using GallaNix.Infrastructure.Settings;
using Xamarin.Forms.Internals;

namespace GallaNix
{
    public partial class App : Application
    {
        /// <summary>
        /// Records today's date as the last purchase check before anything else, so the date is
        /// saved even when the later store check throws. Errors never leave this method.
        /// </summary>
        private async Task CheckPurchasesAsync()
        {
            try
            {
                InAppSettings.LastInAppCheckDate = DateTime.Today.Date;

                IBillingRepository billingRepository = FastContainer.Resolve<IBillingRepository>();
                // The store is asked only when local purchase records exist; with none stored,
                // nothing further runs.
                if (billingRepository.HasAny())
                {
                    IBillingFacade facade = FastContainer.Resolve<IBillingFacade>();
                    await facade.CheckPurchasesAsync();
                }
            }
            catch (Exception exception)
            {
                // TryResolve with ?. means a missing crash tracker silently drops the error.
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(exception);
            }
        }
    }
}
