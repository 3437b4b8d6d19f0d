using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class IosSettings
    {
        public static AppTrackingEnum AppTrackingType => (AppTrackingEnum)Preferences.Get(nameof(AppTrackingType), (int)AppTrackingEnum.NotDetermined);
    }
}
