using System;
using Android.Appwidget;
using Android.Content;
using XamarinForms.Droid.Helpers;

namespace GallaNix.Droid.Infrastructure.Helpers
{
    /// <summary>
    /// Home-screen widgets from the app's side: pinning a new one and redrawing the placed ones.
    /// </summary>
    public static class WidgetHelper
    {
        /// <summary>
        /// Pinning needs Android 8 and a launcher that supports it.
        /// </summary>
        public static bool IsWidgetPinningSupported(Context context)
        {
            return VersionHelper.IsAndroid8AndHigher && AppWidgetManager.GetInstance(context).IsRequestPinAppWidgetSupported;
        }

        /// <summary>
        /// Asks the launcher to place a widget of the provider type.
        /// </summary>
        public static void PinWidget(Context context, Type widgetType)
        {
            AppWidgetManager.GetInstance(context).RequestPinAppWidget(GetProvider(context, widgetType), null, null);
        }

        /// <summary>
        /// Sends the provider an update broadcast for all its placed widgets; with none placed
        /// nothing is sent.
        /// </summary>
        public static void UpdateWidget(Context context, Type widgetType)
        {
            var widgetIds = AppWidgetManager.GetInstance(context).GetAppWidgetIds(GetProvider(context, widgetType));

            if (widgetIds == null || widgetIds.Length == 0)
                return;

            var intent = new Intent(context, widgetType);
            intent.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, widgetIds);
            context.SendBroadcast(intent);
        }

        private static ComponentName GetProvider(Context context, Type widgetType)
        {
            return new ComponentName(context, Java.Lang.Class.FromType(widgetType));
        }
    }
}
