using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// Week review tables on the statistics page.
    /// </summary>
    public static class SleepTableStatsSettings
    {
        /// <summary>
        /// Whether the median column is shown.
        /// </summary>
        public static bool IsWeekStatsVisible
        {
            get => Preferences.Get(nameof(IsWeekStatsVisible), true);
            set => Preferences.Set(nameof(IsWeekStatsVisible), value);
        }

        public static bool ShowSleepIndicatorsOnStats
        {
            get => Preferences.Get(nameof(ShowSleepIndicatorsOnStats), true);
            set => Preferences.Set(nameof(ShowSleepIndicatorsOnStats), value);
        }

        /// <summary>
        /// Days between the table's start and end dates.
        /// </summary>
        public static int LastSelectedPeriodForShortReview
        {
            get => Preferences.Get(nameof(LastSelectedPeriodForShortReview), 6);
            set => Preferences.Set(nameof(LastSelectedPeriodForShortReview), value);
        }
    }
}
