using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class ExcelReportSettings
    {
        /// <summary>
        /// Days between the start and end of the last exported report.
        /// </summary>
        public static int ExcelReportLastPeriodInDays
        {
            get => Preferences.Get(nameof(ExcelReportLastPeriodInDays), 6);
            set => Preferences.Set(nameof(ExcelReportLastPeriodInDays), value);
        }

        public static bool ExcelReportWithStartTime
        {
            get => Preferences.Get(nameof(ExcelReportWithStartTime), false);
            set => Preferences.Set(nameof(ExcelReportWithStartTime), value);
        }
    }
}
