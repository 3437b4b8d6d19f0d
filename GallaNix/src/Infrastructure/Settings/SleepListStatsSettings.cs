using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// Statistics under the sleep list.
    /// </summary>
    public static class SleepListStatsSettings
    {
        public static bool ShowSleepIndicators
        {
            get => Preferences.Get(nameof(ShowSleepIndicators), true);
            set => Preferences.Set(nameof(ShowSleepIndicators), value);
        }

        public static bool ShowGreatNormIndicators
        {
            get => Preferences.Get(nameof(ShowGreatNormIndicators), true);
            set => Preferences.Set(nameof(ShowGreatNormIndicators), value);
        }

        public static bool ShowStatsAsTiles
        {
            get => Preferences.Get(nameof(ShowStatsAsTiles), false);
            set => Preferences.Set(nameof(ShowStatsAsTiles), value);
        }
    }
}
