using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace XamarinForms.Droid.Helpers
{
    /// <summary>
    /// One-shot alarms that send a broadcast to a receiver type, such as a widget's minute tick.
    /// There is one alarm per receiver type: setting it again moves it.
    /// </summary>
    public static class AlarmManagerHelper
    {
        /// <summary>
        /// Sends a broadcast to the receiver after the delay; the alarm does not wake the device.
        /// </summary>
        public static void FireWidgetIntent(Context context, Type receiverType, int delayMilliseconds)
        {
            var pendingIntent = PendingIntent.GetBroadcast(context, 0, new Intent(context, receiverType), PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            GetAlarmManager(context).Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + delayMilliseconds, pendingIntent);
        }

        /// <summary>
        /// Cancels the receiver's pending alarm, if there is one.
        /// </summary>
        public static void StopWidgetAlarms(Context context, Type receiverType)
        {
            var pendingIntent = PendingIntent.GetBroadcast(context, 0, new Intent(context, receiverType), PendingIntentFlags.NoCreate | PendingIntentFlags.Immutable);

            if (pendingIntent == null)
                return;

            GetAlarmManager(context).Cancel(pendingIntent);
            pendingIntent.Cancel();
        }

        private static AlarmManager GetAlarmManager(Context context)
        {
            return (AlarmManager)context.GetSystemService(Context.AlarmService);
        }
    }
}
