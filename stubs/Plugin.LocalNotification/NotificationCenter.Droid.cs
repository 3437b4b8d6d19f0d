// Stand-in for Plugin.LocalNotification: the Android part, creating the notification channel in the Mono.Android stand-in.
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.LocalNotification.Platform.Droid;

namespace Plugin.LocalNotification
{
    public static partial class NotificationCenter
    {
        /// <summary>
        /// Creates the channel the requests post to (the general one when request is null) in the
        /// device's NotificationManager. Channels exist from Android 8 (API 26); below that nothing
        /// is created and the result is false.
        /// </summary>
        public static bool CreateNotificationChannel(NotificationChannelRequest request = null)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return false;
            }

            request = request ?? new NotificationChannelRequest();
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(new NotificationChannel(request.Id, request.Name, NotificationImportance.Default));
            return true;
        }
    }
}

namespace Plugin.LocalNotification.Platform.Droid
{
    /// <summary>
    /// The channel to create: by default the general channel that requests use.
    /// </summary>
    public class NotificationChannelRequest
    {
        public string Id { get; set; } = NotificationCenter.GeneralChannelId;

        public string Name { get; set; } = "General";
    }
}
