using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;

namespace GallaNix.Infrastructure.Helpers
{
    public static class AppTransparencyHelper
    {
        /// <summary>
        /// Restricted and Denied share one text because both mean tracking is unavailable; unknown
        /// values return an empty string.
        /// </summary>
        public static string GetTranslation(AppTrackingEnum type)
        {
            var translation = "";
            switch (type)
            {
                case AppTrackingEnum.Authorized:
                    translation = LocalizedResources.AppTransparency_Authorized;
                    break;
                case AppTrackingEnum.Restricted:
                case AppTrackingEnum.Denied:
                    translation = LocalizedResources.AppTransparency_Denied;
                    break;
                case AppTrackingEnum.NotDetermined:
                    translation = LocalizedResources.AppTransparency_NotDetermined;
                    break;
            }

            return translation;
        }
    }
}
