using Xamarin.Essentials;
using XamarinForms.Core.Controls;

namespace GallaNix.Infrastructure.Helpers
{
    public static class AdmobBannerHelper
    {
        public static void CheckBannerVisibility(this AdvBanner banner)
        {
            // The banner shows only in the free version and only while internet access is
            // available.
            banner.IsVisible = !App.IsFullVersion && (Connectivity.NetworkAccess == NetworkAccess.Internet);
        }
    }
}
