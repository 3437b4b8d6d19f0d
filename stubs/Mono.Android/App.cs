// Stand-in for Mono.Android: Android.App (Activity, Application, attributes, PendingIntent, AlarmManager, NotificationManager, Service).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
    /// <summary>An activity; the host drives its lifecycle through the Perform* methods.</summary>
    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>The last lifecycle step run (Created, Started, Resumed, Paused, Stopped, Destroyed).</summary>
        public string State { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>Back: finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Ends the activity: pauses, stops and destroys it as needed.</summary>
        public void Finish()
        {
            if (IsFinishing)
                return;

            // In this stub Finish pauses, stops and destroys the activity at once, inside the
            // call. On Android, finish() only requests this, and onDestroy runs later.
            IsFinishing = true;

            if (State == "Resumed")
                PerformPause();

            if (State == "Started" || State == "Paused")
                PerformStop();

            PerformDestroy();
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            AndroidHost.Activities.Add(this);
            OnCreate(savedInstanceState);
            State = "Created";
        }

        public void PerformStart()
        {
            OnStart();
            State = "Started";
        }

        public void PerformResume()
        {
            OnResume();
            State = "Resumed";
            AndroidHost.CurrentActivity = this;
        }

        public void PerformPause()
        {
            OnPause();
            State = "Paused";

            if (AndroidHost.CurrentActivity == this)
                AndroidHost.CurrentActivity = null;
        }

        public void PerformStop()
        {
            OnStop();
            State = "Stopped";
        }

        public void PerformDestroy()
        {
            OnDestroy();
            State = "Destroyed";
            IsDestroyed = true;
            AndroidHost.Activities.Remove(this);
        }
    }

    /// <summary>Starts activities in order, as Android does after the caller's callback returns.</summary>
    internal static class ActivityStarter
    {
        private static readonly Queue<Intent> _pending = new Queue<Intent>();
        private static bool _running;

        internal static void Reset()
        {
            _pending.Clear();
            _running = false;
        }

        internal static void Start(Intent intent)
        {
            AndroidHost.StartedActivities.Add(intent);
            _pending.Enqueue(intent);

            if (_running)
                return;

            _running = true;

            try
            {
                while (_pending.Count > 0)
                    Run(_pending.Dequeue());
            }
            finally
            {
                _running = false;
                _pending.Clear();
            }
        }

        private static void Run(Intent intent)
        {
            var type = intent.Component?.Type;

            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                AndroidHost.Journal.Add("no activity for " + intent);
                return;
            }

            var previous = AndroidHost.CurrentActivity;
            previous?.PerformPause();

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.PerformCreate(null);

            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
            }

            if (previous != null && !previous.IsFinishing)
            {
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    previous.Finish();
                else
                    previous.PerformStop();
            }
        }
    }

    /// <summary>The application; <see cref="Context"/> is the one app context.</summary>
    public class Application : Context
    {
        private static Application _context;

        public static Context Context => _context ?? (_context = new Application());

        public override Context ApplicationContext => Context;

        internal static void ResetContext()
        {
            _context = null;
        }
    }

    /// <summary>A background service.</summary>
    public abstract class Service : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public bool Exported { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }

        public string Permission { get; set; }

        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Resource { get; set; }

        public string Value { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        /// <summary>
        /// Mutable and Immutable change nothing in this stub. On Android, newer targets require one
        /// of them when creating a PendingIntent.
        /// </summary>
        Mutable = 0x2000000,
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000
    }

    /// <summary>
    /// A token for an intent sent later. Tokens are cached per kind, request code and
    /// <see cref="Intent.FilterEquals"/> (extras ignored): without UpdateCurrent/CancelCurrent
    /// the existing token keeps its original extras, as on Android.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly List<PendingIntent> _tokens = new List<PendingIntent>();

        private PendingIntent(bool isActivity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            IsActivity = isActivity;
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public bool IsActivity { get; }

        public int RequestCode { get; }

        /// <summary>The intent that <see cref="Send()"/> delivers.</summary>
        public Intent Intent { get; private set; }

        public PendingIntentFlags Flags { get; }

        public bool IsCancelled { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(false, requestCode, intent, flags);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(true, requestCode, intent, flags);
        }

        private static PendingIntent Get(bool isActivity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var existing = _tokens.FirstOrDefault(t => t.IsActivity == isActivity && t.RequestCode == requestCode && t.Intent.FilterEquals(intent));

            if ((flags & PendingIntentFlags.NoCreate) != 0)
                return existing;

            if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
            {
                existing.Cancel();
                existing = null;
            }

            if (existing != null)
            {
                if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                    existing.Intent = new Intent(intent);

                return existing;
            }

            var token = new PendingIntent(isActivity, requestCode, new Intent(intent), flags);
            _tokens.Add(token);
            return token;
        }

        internal static void Reset()
        {
            _tokens.Clear();
        }

        /// <summary>Delivers the intent: a broadcast to its receiver, or starts the activity.</summary>
        public void Send()
        {
            if (IsCancelled)
                throw new CanceledException();

            if ((Flags & PendingIntentFlags.OneShot) != 0)
                Cancel();

            if (IsActivity)
                ActivityStarter.Start(Intent);
            else
                Application.Context.SendBroadcast(Intent);
        }

        public void Cancel()
        {
            IsCancelled = true;
            _tokens.Remove(this);
        }

        public override string ToString()
        {
            return (IsActivity ? "activity " : "broadcast ") + Intent;
        }

        public sealed class CanceledException : Exception
        {
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    /// <summary>A set alarm.</summary>
    public sealed class Alarm
    {
        internal Alarm(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Type = type;
            TriggerAtMillis = triggerAtMillis;
            Operation = operation;
        }

        public AlarmType Type { get; }

        public long TriggerAtMillis { get; }

        public PendingIntent Operation { get; }
    }

    /// <summary>Keeps the alarms; the host fires them with <see cref="FireAll"/>.</summary>
    public sealed class AlarmManager : Java.Lang.Object
    {
        private static AlarmManager _instance;

        internal static AlarmManager Instance => _instance ?? (_instance = new AlarmManager());

        public List<Alarm> Alarms { get; } = new List<Alarm>();

        /// <summary>The device's alarm manager, for a host.</summary>
        public static AlarmManager Current => Instance;

        internal static void Reset()
        {
            _instance = null;
        }

        /// <summary>Sets an alarm; one for the same PendingIntent is replaced.</summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Cancel(operation);
            Alarms.Add(new Alarm(type, triggerAtMillis, operation));
        }

        public void Cancel(PendingIntent operation)
        {
            Alarms.RemoveAll(a => a.Operation == operation);
        }

        /// <summary>Fires every set alarm once (as if their time had come); returns how many fired.</summary>
        public int FireAll()
        {
            var due = Alarms.ToList();
            Alarms.Clear();

            foreach (var alarm in due)
                alarm.Operation.Send();

            return due.Count;
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public NotificationImportance Importance { get; set; }

        public string Description { get; set; }
    }

    /// <summary>Keeps the notification channels.</summary>
    public sealed class NotificationManager : Java.Lang.Object
    {
        private static NotificationManager _instance;

        internal static NotificationManager Instance => _instance ?? (_instance = new NotificationManager());

        /// <summary>The device's notification manager, for a host.</summary>
        public static NotificationManager Current => Instance;

        public List<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

        internal static void Reset()
        {
            _instance = null;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // Here a channel with an existing id is replaced outright, importance included.
            // Android keeps the existing channel and updates only its name, description and, in
            // limited cases, its importance.
            DeleteNotificationChannel(channel.Id);
            NotificationChannels.Add(channel);
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            return NotificationChannels.FirstOrDefault(c => c.Id == channelId);
        }

        public void DeleteNotificationChannel(string channelId)
        {
            NotificationChannels.RemoveAll(c => c.Id == channelId);
        }
    }
}
