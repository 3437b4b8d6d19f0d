using Android.OS;

namespace XamarinForms.Droid.Helpers
{
    /// <summary>
    /// The device's Android version, for features that exist only from some API level on.
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// Android 6.0 (API 23) or later.
        /// </summary>
        public static bool IsAndroid6AndHigher => Build.VERSION.SdkInt >= BuildVersionCodes.M;

        /// <summary>
        /// Android 8.0 (API 26) or later.
        /// </summary>
        public static bool IsAndroid8AndHigher => Build.VERSION.SdkInt >= BuildVersionCodes.O;
    }
}
