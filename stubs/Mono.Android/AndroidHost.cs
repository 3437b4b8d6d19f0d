// Stand-in for Mono.Android: the stand-in device itself, which a launcher or a test reads and drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    /// <summary>
    /// The stand-in device. State is static and process-wide; <see cref="Reset"/> clears it and
    /// re-reads GALLANIX_DATA_DIR (default: the temp folder's "GallaNix"), the one data folder.
    /// Other parts: FormsHost (dialog answers, alerts shown, timers, theme), AdsHost (rewarded
    /// script, banner), AppWidgetManager.Current (home screen), AlarmManager.Current,
    /// NotificationManager.Current, Java.Util.Locale.Default (device locale), Build.VERSION.SdkInt.
    /// </summary>
    public static class AndroidHost
    {
        private static readonly Dictionary<int, Dictionary<string, string>> _strings = new Dictionary<int, Dictionary<string, string>>();
        private static string _dataDir;

        public static event Action Resetting;

        /// <summary>The app's package name.</summary>
        public static string PackageName { get; set; } = "com.gallanix.droid";

        /// <summary>The data folder (FilesDir), created on demand.</summary>
        public static string DataDir
        {
            get
            {
                if (_dataDir == null)
                {
                    var env = Environment.GetEnvironmentVariable("GALLANIX_DATA_DIR");
                    _dataDir = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "GallaNix") : env);
                }

                Directory.CreateDirectory(_dataDir);
                return _dataDir;
            }
        }

        /// <summary>Every intent passed to StartActivity, in order.</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        /// <summary>Every broadcast sent, in order.</summary>
        public static List<Intent> Broadcasts { get; } = new List<Intent>();

        /// <summary>Activities that were created and not yet destroyed, oldest first.</summary>
        public static List<Activity> Activities { get; } = new List<Activity>();

        /// <summary>The resumed activity, if any.</summary>
        public static Activity CurrentActivity { get; internal set; }

        /// <summary>Lines describing what the app asked of the device (inits, ads, unhandled intents).</summary>
        public static List<string> Journal { get; } = new List<string>();

        /// <summary>Package names exempted from battery optimisation.</summary>
        public static HashSet<string> IgnoringBatteryOptimizations { get; } = new HashSet<string>();

        /// <summary>Registers the text of a string resource for a locale ("" = default, "ru" ...).</summary>
        public static void RegisterString(int id, string locale, string text)
        {
            if (!_strings.TryGetValue(id, out var texts))
                _strings[id] = texts = new Dictionary<string, string>();

            texts[locale ?? ""] = text;
        }

        /// <summary>Looks a string up for a language, falling back to the default locale.</summary>
        public static string GetString(int id, string language)
        {
            if (_strings.TryGetValue(id, out var texts))
            {
                if (!string.IsNullOrEmpty(language) && texts.TryGetValue(language, out var text))
                    return text;

                if (texts.TryGetValue("", out text))
                    return text;
            }

            throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        /// <summary>Finds the [Activity(MainLauncher = true)] type in an assembly.</summary>
        public static Type FindLauncherActivity(Assembly assembly)
        {
            return assembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
        }

        /// <summary>Starts an activity as the launcher does (new task) and returns the resumed one.</summary>
        public static Activity Launch(Type activityType)
        {
            MainLooper.Prepare();
            var intent = new Intent(Application.Context, activityType).SetAction(Intent.ActionMain);
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return CurrentActivity;
        }

        /// <summary>Clears all device state and re-reads the data folder on next use.</summary>
        public static void Reset()
        {
            _dataDir = null;
            PackageName = "com.gallanix.droid";
            _strings.Clear();
            StartedActivities.Clear();
            Broadcasts.Clear();
            Activities.Clear();
            CurrentActivity = null;
            Journal.Clear();
            IgnoringBatteryOptimizations.Clear();
            Android.OS.Build.VERSION.SdkInt = Android.OS.BuildVersionCodes.Tiramisu;
            Java.Util.Locale.Default = new Java.Util.Locale("en", "US");
            Android.Util.DisplayMetrics.DeviceWidthPixels = 1080;
            Android.Util.DisplayMetrics.DeviceHeightPixels = 2340;
            Android.Util.DisplayMetrics.DeviceDensity = 2.75f;
            Application.ResetContext();
            ActivityStarter.Reset();
            PendingIntent.Reset();
            AlarmManager.Reset();
            NotificationManager.Reset();
            Android.Appwidget.AppWidgetManager.Reset();
            Resetting?.Invoke();
        }
    }
}
