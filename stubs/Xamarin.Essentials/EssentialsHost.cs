// Stand-in for Xamarin.Essentials: the host's side (settable values and the recorded requests).
//
// State lives in memory for one "process". Files (the preferences) live in the data folder that
// Android.App.Application.Context.FilesDir gives (env GALLANIX_DATA_DIR, read when first needed).
// Android.StandIn.AndroidHost.Reset() also resets this state (a restart: VersionTracking reads
// the preferences again); EssentialsHost.Reset() does both.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Xamarin.Essentials.StandIn
{
    /// <summary>What a launcher or a test sets and reads of Xamarin.Essentials.</summary>
    public static class EssentialsHost
    {
        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        static EssentialsHost()
        {
            AndroidHost.Resetting += ResetState;
        }

        /// <summary>The app's version name (default "1.0.0") and build (default "1").</summary>
        public static string AppVersion { get; set; } = "1.0.0";

        public static string AppBuild { get; set; } = "1";

        public static string DeviceModel { get; set; } = "Stand-in device";

        public static string DeviceManufacturer { get; set; } = "Stand-in";

        /// <summary>The network state; a change raises Connectivity.ConnectivityChanged.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => _networkAccess;
            set
            {
                if (_networkAccess == value)
                    return;

                _networkAccess = value;
                Connectivity.RaiseChanged(value);
            }
        }

        /// <summary>Files the next FilePicker.PickAsync calls return, in order; null or none = cancelled.</summary>
        public static Queue<string> FilesToPick { get; } = new Queue<string>();

        public static List<ShareFileRequest> Shares { get; } = new List<ShareFileRequest>();

        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static List<EmailMessage> Emails { get; } = new List<EmailMessage>();

        /// <summary>How many times the app settings screen was opened.</summary>
        public static int SettingsUiShown { get; internal set; }

        internal static VersionTracking.State Versions { get; set; }

        /// <summary>Resets the device (AndroidHost.Reset) and with it this state.</summary>
        public static void Reset()
        {
            AndroidHost.Reset();
        }

        private static void ResetState()
        {
            AppVersion = "1.0.0";
            AppBuild = "1";
            DeviceModel = "Stand-in device";
            DeviceManufacturer = "Stand-in";
            _networkAccess = NetworkAccess.Internet;
            FilesToPick.Clear();
            Shares.Clear();
            OpenedUris.Clear();
            Emails.Clear();
            SettingsUiShown = 0;
            Versions = null;
        }
    }
}
