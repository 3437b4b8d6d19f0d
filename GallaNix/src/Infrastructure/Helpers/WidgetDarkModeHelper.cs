using System;
using GallaNix.Infrastructure.Settings;

using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Helpers
{
    public static class WidgetDarkModeHelper
    {
        /// <summary>
        /// Checks only the major OS version number, whatever the platform.
        /// </summary>
        public static bool IsSystemSupportedDarkMode => DeviceInfo.Version.Major >= 10;

        public static TimeSpan DarkModeStart
        {
            get => TimeSpan.Parse(WidgetSettings.WidgetDarkModeStart);
            // "c" is the invariant format, so the stored text reads back with TimeSpan.Parse on
            // any culture.
            set => WidgetSettings.WidgetDarkModeStart = value.ToString("c");
        }

        public static TimeSpan DarkModeEnd
        {
            get => TimeSpan.Parse(WidgetSettings.WidgetDarkModeEnd);
            set => WidgetSettings.WidgetDarkModeEnd = value.ToString("c");
        }

        /// <summary>
        /// Built for a window that crosses midnight, such as 21:00 to 07:00: true after the start
        /// or before the end. If the start is earlier than the end, the test is true at almost
        /// every time of day.
        /// </summary>
        public static bool IsDarkModeTime()
        {
            bool canApplyDarkMode = false;
            if (DarkModeStart <= DateTime.Now.TimeOfDay)
            {
                canApplyDarkMode = true;
            }
            else if (DateTime.Now.TimeOfDay <= DarkModeEnd)
            {
                canApplyDarkMode = true;
            }

            return canApplyDarkMode;
        }
    }
}
