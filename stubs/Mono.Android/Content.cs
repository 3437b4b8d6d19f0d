// Stand-in for Mono.Android: Android.Content (Context, Intent, ComponentName, BroadcastReceiver) and Android.Content.PM / .Res.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Content
{
    /// <summary>Access to the device: strings, services, activities, broadcasts and files.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string AlarmService = "alarm";
        public const string AppwidgetService = "appwidget";

        private Configuration _configuration;

        public virtual string PackageName => AndroidHost.PackageName;

        public virtual Context ApplicationContext => Application.Context;

        /// <summary>The data folder.</summary>
        public virtual Java.IO.File FilesDir => new Java.IO.File(AndroidHost.DataDir);

        /// <summary>The "cache" subfolder of the data folder, created on demand.</summary>
        public virtual Java.IO.File CacheDir
        {
            get
            {
                var path = Path.Combine(AndroidHost.DataDir, "cache");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        /// <summary>The language strings are read in: this context's configuration, else the device locale.</summary>
        internal string Language => _configuration?.LocaleValue?.Language ?? Java.Util.Locale.Default.Language;

        public string GetText(int resId)
        {
            return AndroidHost.GetString(resId, Language);
        }

        public string GetString(int resId)
        {
            return AndroidHost.GetString(resId, Language);
        }

        /// <summary>A context like this one whose strings follow the given configuration's locale.</summary>
        public Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            return new ConfiguredContext { _configuration = overrideConfiguration };
        }

        /// <summary>
        /// Only these four names give a service in this stub, and any other name gives null;
        /// Android returns the matching system service.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return NotificationManager.Instance;
                case PowerService:
                    return Android.OS.PowerManager.Instance;
                case AlarmService:
                    return AlarmManager.Instance;
                case AppwidgetService:
                    return Android.Appwidget.AppWidgetManager.Instance;
                default:
                    return null;
            }
        }

        /// <summary>Starts an activity; outside an activity the intent needs NewTask, as on Android.</summary>
        public virtual void StartActivity(Intent intent)
        {
            if (!(this is Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");

            ActivityStarter.Start(intent);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        /// <summary>Delivers an explicit broadcast to a new instance of its receiver type.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            // The receiver runs at once on the calling thread, while Android delivers broadcasts
            // asynchronously. A broadcast without a receiver component reaches no registered
            // receiver here, unlike Android.
            AndroidHost.Broadcasts.Add(intent);
            BroadcastReceiver.Deliver(intent);
        }

        private sealed class ConfiguredContext : Context
        {
        }
    }

    /// <summary>Launch flags.</summary>
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    /// <summary>A component: package and class (the class wraps a .NET type).</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Java.Lang.Class cls)
        {
            PackageName = context.PackageName;
            Type = cls.Type;
        }

        public string PackageName { get; }

        /// <summary>
        /// This is the .NET full type name, not the Java class name Android reports for a Xamarin
        /// type.
        /// </summary>
        public string ClassName => Type.FullName;

        /// <summary>The .NET type of the component.</summary>
        public Type Type { get; }

        public override bool Equals(object obj)
        {
            return obj is ComponentName other && other.PackageName == PackageName && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }

        public override string ToString()
        {
            return PackageName + "/" + ClassName;
        }
    }

    /// <summary>An intent with action, component, package, flags and a real extras dictionary.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
        }

        /// <summary>A copy of another intent, extras included.</summary>
        public Intent(Intent o)
        {
            Action = o.Action;
            Component = o.Component;
            Package = o.Package;
            Flags = o.Flags;
            foreach (var pair in o._extras)
                _extras[pair.Key] = pair.Value;
        }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The extras, read-only, for a host to inspect.</summary>
        public IReadOnlyDictionary<string, object> Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int[] value)
        {
            _extras[name] = value;
            return this;
        }

        public bool HasExtra(string name)
        {
            return _extras.ContainsKey(name);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return _extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public int[] GetIntArrayExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value as int[] : null;
        }

        /// <summary>True when action, component and package match; extras are ignored, as on Android.</summary>
        public bool FilterEquals(Intent other)
        {
            return other != null && other.Action == Action && Equals(other.Component, Component) && other.Package == Package;
        }

        public override string ToString()
        {
            var extras = string.Join(", ", _extras.Select(p => p.Key + "=" + (p.Value is int[] a ? "[" + string.Join(",", a) + "]" : p.Value)));
            return $"Intent {{ act={Action} cmp={Component?.ClassName} pkg={Package} flg={Flags} extras={{{extras}}} }}";
        }
    }

    /// <summary>A receiver of broadcasts.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>Delivers an explicit broadcast to a new receiver instance; others are only recorded.</summary>
        internal static void Deliver(Intent intent)
        {
            var type = intent.Component?.Type;

            if (type != null && typeof(BroadcastReceiver).IsAssignableFrom(type))
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
                receiver.OnReceive(Application.Context, intent);
            }
            else
                AndroidHost.Journal.Add("broadcast not delivered: " + intent);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }

        public bool Exported { get; set; }

        public bool Enabled { get; set; } = true;

        public string Name { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Orientation = 0x80,
        UiMode = 0x200,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    /// <summary>A configuration; only its locale is used.</summary>
    public sealed class Configuration : Java.Lang.Object
    {
        internal Java.Util.Locale LocaleValue { get; private set; }

        public void SetLocale(Java.Util.Locale loc)
        {
            LocaleValue = loc;
        }
    }

    /// <summary>A view's resources: display metrics.</summary>
    public sealed class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>Thrown for an unknown resource id.</summary>
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }

    /// <summary>The display, as the host set it (defaults: 1080 x 2340 at density 2.75).</summary>
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        public static int DeviceWidthPixels { get; set; } = 1080;

        public static int DeviceHeightPixels { get; set; } = 2340;

        public static float DeviceDensity { get; set; } = 2.75f;

        public int WidthPixels => DeviceWidthPixels;

        public int HeightPixels => DeviceHeightPixels;

        public float Density => DeviceDensity;
    }
}
