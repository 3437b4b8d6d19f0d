using System;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Widget;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using GallaNix.DAL;
using GallaNix.DAL.Repositories;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Droid.Infrastructure.DAL;
using GallaNix.Areas.SleepList.Models;
using Android.Views;

namespace GallaNix.Droid.Infrastructure.Widget
{
    /// <summary>
    /// Home-screen widget that shows the selected child's current sleep or wake state and lets the
    /// parent start or stop a sleep, refresh, or open the app. It redraws itself once a minute
    /// through SmallWidgetTickReceiver.
    /// </summary>
    [BroadcastReceiver(Label = "@string/app_name", Exported = false)]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_small_provider")]
    public sealed class WidgetSmall : AppWidgetProvider
    {
        // Schedules the first tick when the first small widget is placed, so the elapsed time
        // keeps moving without waiting for the system update period.
        public override void OnEnabled(Context context)
        {
            base.OnEnabled(context);
            XamarinForms.Droid.Helpers.AlarmManagerHelper.FireWidgetIntent(
                context,
                typeof(Receivers.SmallWidgetTickReceiver),
                60000);
        }

        // When the last small widget is removed, the tick alarm is cancelled so the receiver stops
        // waking up for a widget that no longer exists.
        public override void OnDisabled(Context context)
        {
            base.OnDisabled(context);
            XamarinForms.Droid.Helpers.AlarmManagerHelper.StopWidgetAlarms(
                context,
                typeof(Receivers.SmallWidgetTickReceiver));
        }

        // Renders every listed widget from the database. Errors are reported, not rethrown, and
        // the next tick is always rescheduled.
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            try
            {
                // The widget runs outside the app's UI, so the context is switched to the language
                // picked in the app before any string resource is read.
                context = context.ChangeLocale(
                    LanguageSettings.SelectedLanguage,
                    LanguageSettings.SelectedCountry);
                var dbContext = DbContextHelper.GetDbContext();
                var sleepRepository = dbContext.GetSleepRepository();
                var childRepository = dbContext.GetChildRepository();
                var purchaseRepository = dbContext.GetPurchaseRepository();
                var cacheService = new CacheService(childRepository, default, default);
                var sleepFacade = new SleepFacade(sleepRepository, default, cacheService);
                // Purchase state and the selected child are read once and shared by every widget
                // instance in this pass.
                var isFullVersion = WidgetCommon.IsFullVersion(purchaseRepository);
                var child = WidgetCommon.FindSelected(childRepository);
                foreach (var widgetId in appWidgetIds)
                {
                    UpdateWidget(
                        context,
                        appWidgetManager,
                        widgetId,
                        sleepFacade,
                        isFullVersion,
                        child?.Id ?? 0);
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed here so that one bad update does not crash the host
                // process. The finally block still re-arms the alarm.
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
            finally
            {
                // This runs even after a failure, so a single exception never stops the
                // minute-by-minute refresh.
                XamarinForms.Droid.Helpers.AlarmManagerHelper.FireWidgetIntent(
                    context,
                    typeof(Receivers.SmallWidgetTickReceiver),
                    60000);
            }
        }

        // Handles the system update broadcast and the button clicks this widget sends to itself.
        // Any other action is ignored before the database is touched.
        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);

            if (!("android.appwidget.action.APPWIDGET_UPDATE".Equals(intent.Action)
                 || "BeginSleepClickTag".Equals(intent.Action)
                 || "StopSleepClickTag".Equals(intent.Action)
                 || "RefreshClickTag".Equals(intent.Action)))
            {
                return;
            }

            try
            {
                // Click intents carry only the id of the widget that was tapped. With no ids there
                // is nothing to redraw, and the click is dropped without changing any data.
                var widgetIds = WidgetCommon.GetWidgetIds(intent);
                if (!widgetIds.Any())
                {
                    return;
                }
                var dbContext = DbContextHelper.GetDbContext();
                var sleepRepository = dbContext.GetSleepRepository();
                var childRepository = dbContext.GetChildRepository();
                var placesRepository = dbContext.GetPlacesRepository();
                var cacheService = new CacheService(childRepository, default, default);
                var sleepFacade = new SleepFacade(sleepRepository, default, cacheService);
                var child = WidgetCommon.FindSelected(childRepository);
                var purchaseRepository = dbContext.GetPurchaseRepository();

                // The data change is made before rendering, so the redraw below already reflects
                // the new sleep or wake state.
                if (child != null && "BeginSleepClickTag".Equals(intent.Action))
                {
                    // With no selected child the data change is skipped and only the redraw runs.
                    // Any exception goes to the catch block below.
                    WidgetCommon.StartNewSleep(
                        sleepFacade,
                        placesRepository,
                        child.Id);
                }
                else if (child != null && "StopSleepClickTag".Equals(intent.Action))
                {
                    WidgetCommon.StopSleep(
                        sleepFacade,
                        child.Id);
                }

                // The locale is switched only after the data change, because only the rendering
                // step reads localized strings.
                context = context.ChangeLocale(
                    LanguageSettings.SelectedLanguage,
                    LanguageSettings.SelectedCountry);
                var widgetManager = AppWidgetManager.GetInstance(context);
                var isFullVersion = WidgetCommon.IsFullVersion(purchaseRepository);
                foreach (var widgetId in widgetIds)
                {
                    UpdateWidget(
                        context,
                        widgetManager,
                        widgetId,
                        sleepFacade,
                        isFullVersion,
                        child?.Id ?? 0);
                }
            }
            catch (Exception e)
            {
                // As in OnUpdate, the exception is logged and swallowed. The finally block still
                // reschedules the tick.
                System.Console.WriteLine(e);
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
            finally
            {
                XamarinForms.Droid.Helpers.AlarmManagerHelper.FireWidgetIntent(
                    context,
                    typeof(Receivers.SmallWidgetTickReceiver),
                    60000);
            }
        }

        // Builds the view, wires the click handlers and pushes the result. RemoteViews is sent
        // whole, so the handlers must be attached before UpdateAppWidget.
        private void UpdateWidget(
            Context context,
            AppWidgetManager appWidgetManager,
            int widgetId,
            ISleepFacade sleepFacade,
            bool isFullVersion,
            int childId)
        {
            var remoteView = BuildRemoteViews(
                context,
                sleepFacade,
                isFullVersion,
                childId);
            AddHandlers(
                context,
                remoteView,
                widgetId);
            appWidgetManager.UpdateAppWidget(widgetId, remoteView);
        }

        // Decides which of four panels to show: trial notice, no-child message, sleep in progress,
        // or awake.
        private RemoteViews BuildRemoteViews(
            Context context,
            ISleepFacade sleepFacade,
            bool isFullVersion,
            int childId)
        {
            // Picks between the light and dark layout. Both layouts must declare every view id
            // used below.
            var widgetRoot = context.GetRemoteView(
                Resource.Layout.small_widget,
                Resource.Layout.small_widget_dark);

            if (isFullVersion)
            {
                // A child id of 0 means no child is selected; the callers map a null child to 0.
                if (childId == 0)
                {
                    ShowNoProfileMessage(context, widgetRoot);
                }
                else
                {
                    var sleepList = WidgetCommon.GenerateSleepList(sleepFacade, DateTime.Today, childId);
                    if (sleepList.Any())
                    {
                        // The first list item is treated as the child's current state.
                        var item = sleepList[0];
                        if (item is ISleep currentSleep)
                        {
                            ShowSleepMessage(
                                context,
                                widgetRoot,
                                currentSleep);
                        }
                        else if (item is IWake currentWake)
                        {
                            ShowWakeMessage(
                                context,
                                widgetRoot,
                                currentWake);
                        }
                    }
                    else
                    {
                        // Nothing is recorded today yet, so yesterday is checked. Only a night
                        // sleep carries over, so a sleep from, say, 23:00 still shows after
                        // midnight, while an ended day nap shows as awake.
                        sleepList = WidgetCommon.GenerateSleepList(sleepFacade, DateTime.Today.AddDays(-1), childId);
                        if (sleepList.Any())
                        {
                            var item = sleepList[0];
                            if (item is ISleep currentSleep && currentSleep.IsNight)
                            {
                                ShowSleepMessage(
                                    context,
                                    widgetRoot,
                                    currentSleep);
                            }
                            else if (item is IWake currentWake)
                            {
                                ShowWakeMessage(
                                    context,
                                    widgetRoot,
                                    currentWake);
                            }
                            else
                            {
                                // Passing default lets GetWakeMessage produce its text when there
                                // is no known wake period.
                                ShowWakeMessage(context, widgetRoot, default);
                            }
                        }
                        else
                        {
                            ShowWakeMessage(context, widgetRoot, default);
                        }
                    }
                }
            }
            else
            {
                ShowTrialMessage(context, widgetRoot);
            }

            // Footer with the render time, for example "05 Mar, 14:07". It shows how fresh the
            // data is, because the widget only changes on a tick or a click.
            var time = $"{DateTime.Today:dd MMM}, {DateTime.Now:HH:mm}";

            widgetRoot.SetTextViewText(Resource.Id.datetimeTextView, time);

            return widgetRoot;
        }

        // Each Show* method makes its own panel visible and hides the other three. This matters
        // because the panels are shared across layouts and all of them must be set on every build.
        private static void ShowNoProfileMessage(Context context, RemoteViews widgetRoot)
        {
            widgetRoot.SetViewVisibility(Resource.Id.childMessageTextView, ViewStates.Visible);
            widgetRoot.SetTextViewText(Resource.Id.childMessageTextView, context.GetText(Resource.String.label_error_newChild_message));
            widgetRoot.SetViewVisibility(Resource.Id.trialMessageLayout, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.messageLayout, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.sleepMessageLayout, ViewStates.Gone);
        }

        private static void ShowTrialMessage(Context context, RemoteViews widgetRoot)
        {
            widgetRoot.SetViewVisibility(Resource.Id.trialMessageLayout, ViewStates.Visible);
            widgetRoot.SetTextViewText(Resource.Id.trialMessageLayout, context.GetText(Resource.String.message_error_trial));
            widgetRoot.SetViewVisibility(Resource.Id.childMessageTextView, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.messageLayout, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.sleepMessageLayout, ViewStates.Gone);
        }

        private static void ShowWakeMessage(
            Context context,
            RemoteViews widgetRoot,
            IDurationItem wake)
        {
            widgetRoot.SetViewVisibility(Resource.Id.messageLayout, ViewStates.Visible);
            widgetRoot.SetTextViewText(Resource.Id.messageTitleTextView, context.GetText(Resource.String.label_wakeNow));
            string message = WidgetCommon.GetWakeMessage(context, wake);
            widgetRoot.SetTextViewText(
                Resource.Id.messageDescriptionTextView,
                WidgetCommon.GetSpannableString(message));
            widgetRoot.SetTextViewText(Resource.Id.beginButton, context.GetText(Resource.String.label_appWidget_fellAsleep));
            widgetRoot.SetViewVisibility(Resource.Id.trialMessageLayout, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.childMessageTextView, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.sleepMessageLayout, ViewStates.Gone);
        }

        private static void ShowSleepMessage(
            Context context,
            RemoteViews widgetRoot,
            IDurationItem currentSleep)
        {
            widgetRoot.SetViewVisibility(Resource.Id.sleepMessageLayout, ViewStates.Visible);
            widgetRoot.SetTextViewText(Resource.Id.sleepMessageTextView, context.GetText(Resource.String.label_sleep));
            string message = WidgetCommon.GetSleepMessage(context, currentSleep);
            widgetRoot.SetTextViewText(
                Resource.Id.sleepMessageDescriptionTextView,
                WidgetCommon.GetSpannableString(message));
            widgetRoot.SetTextViewText(Resource.Id.stopButton, context.GetText(Resource.String.label_appWidget_wokeUp));
            widgetRoot.SetViewVisibility(Resource.Id.trialMessageLayout, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.childMessageTextView, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.messageLayout, ViewStates.Gone);
        }

        private static void AddHandlers(
            Context context,
            RemoteViews widgetRoot,
            int widgetId)
        {
            // Each widget id gets its own PendingIntent, so a tap identifies which widget sent it.
            widgetRoot.SetOnClickPendingIntent(
                        Resource.Id.beginButton,
                        WidgetCommon.GetPendingIntent(context, typeof(WidgetSmall), "BeginSleepClickTag", widgetId));
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.stopButton,
                WidgetCommon.GetPendingIntent(context, typeof(WidgetSmall), "StopSleepClickTag", widgetId));
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.updateButton,
                WidgetCommon.GetPendingIntent(context, typeof(WidgetSmall), "RefreshClickTag", widgetId));
            // A tap anywhere else on the widget opens the app through the splash screen.
            var startApp = new Intent(context, typeof(SplashActivity));
            var pendingAppIntent = PendingIntent.GetActivity(
                context,
                0,
                startApp,
                0);
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.widgetRoot,
                pendingAppIntent);
        }
    }
}
