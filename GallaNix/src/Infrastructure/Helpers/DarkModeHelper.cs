using System;
using GallaNix.Infrastructure.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Helpers
{
    public static class DarkModeHelper
    {
        public static bool IsSystemSupportedDarkMode
        {
            get
            {
                var isSupported = false;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Dark mode needs iOS 13 or later; every non-iOS platform is checked against
                    // major version 10.
                    isSupported = DeviceInfo.Version.Major >= 13;
                }
                else
                {
                    isSupported = DeviceInfo.Version.Major >= 10;
                }

                return isSupported;
            }
        }

        /// <summary>
        /// True when the device's theme is dark; reads no Forms state, so the widgets can use it.
        /// </summary>
        public static bool IsDarkMode => AppInfo.RequestedTheme == AppTheme.Dark;

        public static TimeSpan DarkModeStart
        {
            // Throws if the stored setting is not a parsable time span.
            get => TimeSpan.Parse(AppSettings.DarkModeStart);
            // The "c" format round-trips through TimeSpan.Parse in the getter.
            set => AppSettings.DarkModeStart = value.ToString("c");
        }

        public static TimeSpan DarkModeEnd
        {
            get => TimeSpan.Parse(AppSettings.DarkModeEnd);
            set => AppSettings.DarkModeEnd = value.ToString("c");
        }

        /// <summary>
        /// Assumes the dark period crosses midnight: it is dark from DarkModeStart to midnight and
        /// from midnight to DarkModeEnd, e.g. 21:00 to 07:00.
        /// </summary>
        public static bool IsDarkModeTime()
        {
            var isDarkTime = false;
            if (DarkModeStart <= DateTime.Now.TimeOfDay)
            {
                isDarkTime = true;
            }
            else if (DateTime.Now.TimeOfDay <= (DarkModeEnd))
            {
                isDarkTime = true;
            }

            return isDarkTime;
        }
    }
}
