using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class NotificationSettings
    {
        /// <summary>
        /// Id of the last scheduled notification.
        /// </summary>
        public static int NotificationId
        {
            get => Preferences.Get(nameof(NotificationId), 0);
            set => Preferences.Set(nameof(NotificationId), value);
        }

        /// <summary>
        /// Last sleep reminder interval (TimeSpanHelper text); one hour until one is set.
        /// </summary>
        public static string LastSleepNotificationDuration
        {
            get => Preferences.Get(nameof(LastSleepNotificationDuration), "01:00:00");
            set => Preferences.Set(nameof(LastSleepNotificationDuration), value);
        }

        public static string LastWakeNotificationDuration
        {
            get => Preferences.Get(nameof(LastWakeNotificationDuration), "01:00:00");
            set => Preferences.Set(nameof(LastWakeNotificationDuration), value);
        }
    }
}
