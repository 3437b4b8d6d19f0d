/*
 * Holds shared strings: ad unit identifiers, each chosen by DeviceHelper.OnPlatform from a pair of
 * values, and names of analytics events.
 */
using XamarinForms.Core.Helpers;

namespace GallaNix
{
    /// <summary>
    /// Each property is an expression-bodied getter that passes two identifiers to
    /// DeviceHelper.OnPlatform, so the choice runs again on every read rather than once at startup.
    /// </summary>
    public static class AdMobKeys
    {
        public static string BannerKey
            => DeviceHelper.OnPlatform<string>(
                "BANNER_AD_UNIT_ID_1",
                "BANNER_AD_UNIT_ID_2");

        public static string InterstitialKey
            => DeviceHelper.OnPlatform<string>(
                "INTERSTITIAL_AD_UNIT_ID_1",
                "INTERSTITIAL_AD_UNIT_ID_2");

        public static string RewardedKey
            => DeviceHelper.OnPlatform<string>(
                "REWARDED_AD_UNIT_ID_1",
                "REWARDED_AD_UNIT_ID_2");
    }

    /// <summary>
    /// Plain static string fields holding camel-case event names, which need no platform choice,
    /// unlike the ad keys.
    /// </summary>
    public static class AnalyticEvents
    {
        public static string OpenAdviserContactKey = "openAdviserContact";
        public static string StartPurchaseProcess = "startPurchaseProcess";
        public static string BeginInAppPurchase = "beginInAppPurchase";
        public static string BeginSubscriptionPurchase = "beginSubscriptionPurchase";
        public static string EndValidation = "endValidation";
        public static string EndPurchaseProcess = "endPurchaseProcess";
        public static string OpenTimeCalc = "openTimeCalc";
        public static string UseTimeCalc = "useTimeCalc";
    }
}
