using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class RatioDiagramSettings
    {
        public static bool RatioDiagramRemoveEmptyDays
        {
            get => Preferences.Get(nameof(RatioDiagramRemoveEmptyDays), false);
            set => Preferences.Set(nameof(RatioDiagramRemoveEmptyDays), value);
        }
    }
}
