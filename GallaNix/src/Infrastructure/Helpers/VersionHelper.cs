using System;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Helpers
{
    public static class VersionHelper
    {
        /// <summary>
        /// True when the system version is major.minor or later.
        /// </summary>
        public static bool IsEqualOrGreater(int major, int minor)
        {
            return DeviceInfo.Version >= new Version(major, minor);
        }
    }
}
