// Stand-in for Mono.Android: Android.OS, Android.Provider and Android.Runtime.
using System;
using System.Diagnostics;
using Android.StandIn;

namespace Android.OS
{
    /// <summary>Saved state; the host passes null or an empty bundle.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The API level; the host may set it (default 33).</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    /// <summary>Answers battery-optimisation exemptions from <see cref="AndroidHost.IgnoringBatteryOptimizations"/>.</summary>
    public sealed class PowerManager : Java.Lang.Object
    {
        internal static readonly PowerManager Instance = new PowerManager();

        public bool IsIgnoringBatteryOptimizations(string packageName)
        {
            return AndroidHost.IgnoringBatteryOptimizations.Contains(packageName);
        }
    }

    public static class SystemClock
    {
        private static readonly Stopwatch _boot = Stopwatch.StartNew();

        public static long ElapsedRealtime()
        {
            return _boot.ElapsedMilliseconds;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed here; nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
