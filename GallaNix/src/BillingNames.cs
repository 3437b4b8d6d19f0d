namespace GallaNix {
    using XamarinForms.Core.Helpers;

    public static class BillingNames
    {
        private const string IosKey = "gallaNix_no_ads";
        public const string AndroidKey = "gallanix_no_ads";
        public const string AndroidKeyNew = "babysleeptracker_fullversion";

        /// <summary>
        /// On iOS both the old and the new full-version properties resolve to the same product
        /// identifier; only on Android do they differ.
        /// </summary>
        public static string SleepTrackerFullVersionOld => DeviceHelper.OnPlatform<string>(IosKey, AndroidKey);
        /// <summary>
        /// Keep the iOS key shared with the old property, so a purchase made under it still matches
        /// this product on iOS.
        /// </summary>
        public static string SleepTrackerFullVersionNew => DeviceHelper.OnPlatform<string>(IosKey, AndroidKeyNew);

        /// <summary>
        /// The same subscription identifier is used on both platforms.
        /// </summary>
        public static string SubscriptionMonth1 => "sub_month_1";
    }
}
