// Stand-in for Xamarin.Essentials: Platform (Android), AppInfo, DeviceInfo, DeviceDisplay, Connectivity, MainThread and PermissionStatus.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>The Android entry points.</summary>
    public static class Platform
    {
        private static Activity _activity;

        public static Context AppContext => Android.App.Application.Context;

        /// <summary>The resumed activity, else the one given to Init.</summary>
        public static Activity CurrentActivity => AndroidHost.CurrentActivity ?? _activity;

        public static void Init(Activity activity, Bundle bundle)
        {
            // This only keeps the activity. Essentials' Init also registers activity lifecycle
            // callbacks, and it tracks the current activity through them.
            _activity = activity;
        }

        /// <summary>No permission request is ever pending here, so there is nothing to complete.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    public static class AppInfo
    {
        public static string PackageName => AndroidHost.PackageName;

        public static string VersionString => EssentialsHost.AppVersion;

        public static Version Version => Version.Parse(VersionString);

        public static string BuildString => EssentialsHost.AppBuild;

        /// <summary>The device's theme (the stand-in device's system theme).</summary>
        public static AppTheme RequestedTheme => (AppTheme)(int)Android.StandIn.FormsHost.RequestedTheme;

        /// <summary>Opens the app's settings screen (an intent to the system, recorded).</summary>
        public static void ShowSettingsUI()
        {
            EssentialsHost.SettingsUiShown++;
            // Unlike Essentials, this stub sets no "package:" data URI on the intent. Essentials
            // adds one so that the app's own details page opens.
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.SetFlags(ActivityFlags.NewTask);
            Platform.AppContext.StartActivity(intent);
        }
    }

    public enum AppTheme
    {
        Unspecified,
        Light,
        Dark
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? "";

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static string Model => EssentialsHost.DeviceModel;

        public static string Manufacturer => EssentialsHost.DeviceManufacturer;

        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>The Android release of the API level in Build.VERSION.SdkInt.</summary>
        public static string VersionString
        {
            get
            {
                var sdk = (int)Build.VERSION.SdkInt;
                // Essentials returns Build.VERSION.Release, but this stub derives the string from
                // SdkInt. For example, 34 gives "14", 32 gives "12" and 27 gives "8.1", so a
                // release's own minor or patch numbers never appear.
                return sdk >= 33 ? (sdk - 20).ToString() : sdk == 32 ? "12" : sdk >= 29 ? (sdk - 19).ToString() : sdk == 28 ? "9" : sdk >= 26 ? "8." + (sdk - 26) : sdk >= 24 ? "7." + (sdk - 24) : sdk == 23 ? "6.0" : "5." + (sdk - 21);
            }
        }

        public static Version Version => Version.Parse(VersionString.Contains(".") ? VersionString : VersionString + ".0");
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The display in pixels, from Android.Util.DisplayMetrics.</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(
            Android.Util.DisplayMetrics.DeviceWidthPixels,
            Android.Util.DisplayMetrics.DeviceHeightPixels,
            Android.Util.DisplayMetrics.DeviceDensity);
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>The host's network state (EssentialsHost.NetworkAccess, default Internet).</summary>
        public static NetworkAccess NetworkAccess => EssentialsHost.NetworkAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void RaiseChanged(NetworkAccess access)
        {
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    /// <summary>The device's main thread (Android.StandIn.MainLooper).</summary>
    public static class MainThread
    {
        public static bool IsMainThread => Android.StandIn.MainLooper.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Android.StandIn.MainLooper.Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() => { action(); return Task.FromResult(true); });
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            return InvokeOnMainThreadAsync(() => Task.FromResult(func()));
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });
        }

        /// <summary>Runs at once on the main thread; from another thread, when the main thread gets to it.</summary>
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread)
                return funcTask();

            var result = new TaskCompletionSource<T>();
            Android.StandIn.MainLooper.Post(async () =>
            {
                try
                {
                    result.SetResult(await funcTask());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }
}
