using System;
using GallaNix.Models.Enums;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// General app settings, kept in Preferences under the property names. Night bounds and
    /// dark-mode times are TimeSpan strings in the "c" format.
    /// </summary>
    public static class AppSettings
    {
        public static ThemeEnum CurrentTheme
        {
            get => (ThemeEnum)Preferences.Get(nameof(CurrentTheme), (int)ThemeEnum.Light);
            set => Preferences.Set(nameof(CurrentTheme), (int)value);
        }

        public static string DarkModeStart
        {
            get => Preferences.Get(nameof(DarkModeStart), "21:00:00");
            set => Preferences.Set(nameof(DarkModeStart), value);
        }

        public static string DarkModeEnd
        {
            get => Preferences.Get(nameof(DarkModeEnd), "07:00:00");
            set => Preferences.Set(nameof(DarkModeEnd), value);
        }

        /// <summary>
        /// Start of the night.
        /// </summary>
        public static string NightSleepBottomBound
        {
            get => Preferences.Get(nameof(NightSleepBottomBound), "21:00:00");
            set => Preferences.Set(nameof(NightSleepBottomBound), value);
        }

        /// <summary>
        /// End of the night.
        /// </summary>
        public static string NightSleepTopBound
        {
            get => Preferences.Get(nameof(NightSleepTopBound), "07:00:00");
            set => Preferences.Set(nameof(NightSleepTopBound), value);
        }

        public static bool ShowTags
        {
            get => Preferences.Get(nameof(ShowTags), true);
            set => Preferences.Set(nameof(ShowTags), value);
        }

        public static bool ShowSleepEvents
        {
            get => Preferences.Get(nameof(ShowSleepEvents), true);
            set => Preferences.Set(nameof(ShowSleepEvents), value);
        }

        public static bool ShowSleepPlaces
        {
            get => Preferences.Get(nameof(ShowSleepPlaces), true);
            set => Preferences.Set(nameof(ShowSleepPlaces), value);
        }

        public static int LastSelectedComparerScreen
        {
            get => Preferences.Get(nameof(LastSelectedComparerScreen), 0);
            set => Preferences.Set(nameof(LastSelectedComparerScreen), value);
        }

        /// <summary>
        /// 0 is a sleep break, 1 feeding, any other value a custom event.
        /// </summary>
        public static int LastSelectedEventType
        {
            get => Preferences.Get(nameof(LastSelectedEventType), 0);
            set => Preferences.Set(nameof(LastSelectedEventType), value);
        }

        public static int AppOpenedCount
        {
            get => Preferences.Get(nameof(AppOpenedCount), 0);
            set => Preferences.Set(nameof(AppOpenedCount), value);
        }

        public static bool IsOnboardingFired
        {
            get => Preferences.Get(nameof(IsOnboardingFired), false);
            set => Preferences.Set(nameof(IsOnboardingFired), value);
        }

        /// <summary>
        /// When the last rewarded ad was watched.
        /// </summary>
        public static DateTime LastAdvDate
        {
            get => Preferences.Get(nameof(LastAdvDate), DateTime.MinValue);
            set => Preferences.Set(nameof(LastAdvDate), value);
        }

        /// <summary>
        /// Legacy list of purchased product ids; empty when there is none.
        /// </summary>
        public static string InApps
        {
            get => Preferences.Get(nameof(InApps), string.Empty);
            set => Preferences.Set(nameof(InApps), value);
        }
    }
}
