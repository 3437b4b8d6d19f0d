using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// Chart series shown on the statistics chart.
    /// </summary>
    public static class ChartSettings
    {
        public static bool IsTotalSleepVisible
        {
            get => Preferences.Get(nameof(IsTotalSleepVisible), true);
            set => Preferences.Set(nameof(IsTotalSleepVisible), value);
        }

        public static bool IsTotalSleepForLastPeriodVisible
        {
            get => Preferences.Get(nameof(IsTotalSleepForLastPeriodVisible), false);
            set => Preferences.Set(nameof(IsTotalSleepForLastPeriodVisible), value);
        }

        public static bool IsTotalSleepLabelsVisible
        {
            get => Preferences.Get(nameof(IsTotalSleepLabelsVisible), true);
            set => Preferences.Set(nameof(IsTotalSleepLabelsVisible), value);
        }

        public static bool IsNightSleepVisible
        {
            get => Preferences.Get(nameof(IsNightSleepVisible), true);
            set => Preferences.Set(nameof(IsNightSleepVisible), value);
        }

        public static bool IsNightSleepForLastPeriodVisible
        {
            get => Preferences.Get(nameof(IsNightSleepForLastPeriodVisible), false);
            set => Preferences.Set(nameof(IsNightSleepForLastPeriodVisible), value);
        }

        public static bool IsNightSleepLabelsVisible
        {
            get => Preferences.Get(nameof(IsNightSleepLabelsVisible), true);
            set => Preferences.Set(nameof(IsNightSleepLabelsVisible), value);
        }

        public static bool IsDaySleepVisible
        {
            get => Preferences.Get(nameof(IsDaySleepVisible), true);
            set => Preferences.Set(nameof(IsDaySleepVisible), value);
        }

        public static bool IsDaySleepForLastPeriodVisible
        {
            get => Preferences.Get(nameof(IsDaySleepForLastPeriodVisible), false);
            set => Preferences.Set(nameof(IsDaySleepForLastPeriodVisible), value);
        }

        public static bool IsDaySleepLabelsVisible
        {
            get => Preferences.Get(nameof(IsDaySleepLabelsVisible), true);
            set => Preferences.Set(nameof(IsDaySleepLabelsVisible), value);
        }

        public static bool IsWakeVisible
        {
            get => Preferences.Get(nameof(IsWakeVisible), true);
            set => Preferences.Set(nameof(IsWakeVisible), value);
        }

        public static bool IsWakeForLastPeriodVisible
        {
            get => Preferences.Get(nameof(IsWakeForLastPeriodVisible), false);
            set => Preferences.Set(nameof(IsWakeForLastPeriodVisible), value);
        }

        public static bool IsWakeLabelsVisible
        {
            get => Preferences.Get(nameof(IsWakeLabelsVisible), true);
            set => Preferences.Set(nameof(IsWakeLabelsVisible), value);
        }

        /// <summary>
        /// Days between the chart's start and end dates.
        /// </summary>
        public static int LastSelectedPeriodForChart
        {
            get => Preferences.Get(nameof(LastSelectedPeriodForChart), 6);
            set => Preferences.Set(nameof(LastSelectedPeriodForChart), value);
        }
    }
}
