using System;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;
using GallaNix.Areas.SleepList.Models;
using GallaNix.DAL;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Repositories;
using GallaNix.Droid.Infrastructure.Adapters;
using GallaNix.Droid.Infrastructure.DAL;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using DbEntity = Xamarin.Data.Models.DbEntity;

namespace GallaNix.Droid.Infrastructure.Widget
{
    /// <summary>
    /// Wide variant. Besides the small widget's features, it lists the events logged during the
    /// current sleep and has a button to add a new one. It ticks through WideWidgetTickReceiver.
    /// </summary>
    [BroadcastReceiver(Label = "@string/app_name", Exported = false)]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_wide_provider")]
    public sealed class WidgetWide : AppWidgetProvider
    {
        // Starts the one-minute tick when the first wide widget is added.
        public override void OnEnabled(Context context)
        {
            base.OnEnabled(context);
            XamarinForms.Droid.Helpers.AlarmManagerHelper.FireWidgetIntent(
                context,
                typeof(Receivers.WideWidgetTickReceiver),
                60000);
        }

        // Cancels the tick when the last wide widget is removed.
        public override void OnDisabled(Context context)
        {
            base.OnDisabled(context);
            XamarinForms.Droid.Helpers.AlarmManagerHelper.StopWidgetAlarms(
                context,
                typeof(Receivers.WideWidgetTickReceiver));
        }

        // Same flow as the small widget, plus the events repository needed for the event list. The
        // tick is re-armed even if rendering fails.
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            base.OnUpdate(context, appWidgetManager, appWidgetIds);
            try
            {
                context = context.ChangeLocale(
                    LanguageSettings.SelectedLanguage,
                    LanguageSettings.SelectedCountry);
                var dbContext = DbContextHelper.GetDbContext();
                var sleepRepository = dbContext.GetSleepRepository();
                var childRepository = dbContext.GetChildRepository();
                var purchaseRepository = dbContext.GetPurchaseRepository();
                var eventsRepository = dbContext.GetEventsRepository();
                var cacheService = new CacheService(childRepository, default, default);
                var sleepFacade = new SleepFacade(sleepRepository, default, cacheService);
                var isFullVersion = WidgetCommon.IsFullVersion(purchaseRepository);
                var child = WidgetCommon.FindSelected(childRepository);
                foreach (var widgetId in appWidgetIds)
                {
                    UpdateWidget(
                        context,
                        appWidgetManager,
                        widgetId,
                        sleepFacade,
                        eventsRepository,
                        isFullVersion,
                        child?.Id ?? 0);
                }
            }
            catch (Exception e)
            {
                // The error is reported and swallowed, so one failed render does not stop the
                // periodic refresh in finally.
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
            finally
            {
                XamarinForms.Droid.Helpers.AlarmManagerHelper.FireWidgetIntent(
                    context,
                    typeof(Receivers.WideWidgetTickReceiver),
                    60000);
            }
        }

        // Also accepts CreateEventTag, which comes from the Create button on the sleep panel.
        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);
            if (!("android.appwidget.action.APPWIDGET_UPDATE".Equals(intent.Action)
                 || "BeginSleepClickTag".Equals(intent.Action)
                 || "StopSleepClickTag".Equals(intent.Action)
                 || "RefreshClickTag".Equals(intent.Action)
                 || "CreateEventTag".Equals(intent.Action)))
            {
                return;
            }

            try
            {
                // Without the tapped widget's id there is nothing to refresh, and no data is
                // changed.
                var widgetIds = WidgetCommon.GetWidgetIds(intent);
                if (!widgetIds.Any())
                {
                    return;
                }

                var dbContext = DbContextHelper.GetDbContext();
                var sleepRepository = dbContext.GetSleepRepository();
                var childRepository = dbContext.GetChildRepository();
                var purchaseRepository = dbContext.GetPurchaseRepository();
                var eventsRepository = dbContext.GetEventsRepository();
                var placesRepository = dbContext.GetPlacesRepository();
                var cacheService = new CacheService(childRepository, default, default);
                var sleepFacade = new SleepFacade(sleepRepository, default, cacheService);
                var isFullVersion = WidgetCommon.IsFullVersion(purchaseRepository);
                var child = WidgetCommon.FindSelected(childRepository);

                // The data is changed before rendering, so the redraw shows the new state. child
                // is not null-checked on these paths.
                if ("BeginSleepClickTag".Equals(intent.Action))
                {
                    WidgetCommon.StartNewSleep(
                        sleepFacade,
                        placesRepository,
                        child.Id);
                }
                else if ("StopSleepClickTag".Equals(intent.Action))
                {
                    WidgetCommon.StopSleep(
                        sleepFacade,
                        child.Id);
                }
                else if ("CreateEventTag".Equals(intent.Action))
                {
                    // Adds an event to the current sleep. The list below is redrawn from the
                    // repository in the same pass.
                    WidgetCommon.CreateEvent(
                        sleepRepository,
                        eventsRepository,
                        child.Id);
                }

                context = context.ChangeLocale(
                    LanguageSettings.SelectedLanguage,
                    LanguageSettings.SelectedCountry);
                var widgetManager = AppWidgetManager.GetInstance(context);
                foreach (var widgetId in widgetIds)
                {
                    UpdateWidget(
                        context,
                        widgetManager,
                        widgetId,
                        sleepFacade,
                        eventsRepository,
                        isFullVersion,
                        child?.Id ?? 0);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed; the finally block still reschedules the
                // tick.
                System.Console.WriteLine(e);
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
            finally
            {
                XamarinForms.Droid.Helpers.AlarmManagerHelper.FireWidgetIntent(
                    context,
                    typeof(Receivers.WideWidgetTickReceiver),
                    60000);
            }
        }

        // After the update, the collection view is told that its data changed. Without this, the
        // list adapter keeps serving its cached events.
        private void UpdateWidget(
            Context context,
            AppWidgetManager appWidgetManager,
            int widgetId,
            ISleepFacade sleepFacade,
            IEventsRepository eventsRepository,
            bool isFullVersion,
            int childId)
        {
            var remoteView = BuildRemoteViews(context, widgetId, sleepFacade, eventsRepository, isFullVersion, childId);
            AddHandlers(context, remoteView, widgetId);
            appWidgetManager.UpdateAppWidget(widgetId, remoteView);
            // Must come after UpdateAppWidget so the factory rereads the intent that was just set.
            appWidgetManager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.remoteItemStackView);
        }

        private RemoteViews BuildRemoteViews(
            Context context,
            int widgetId,
            ISleepFacade sleepFacade,
            IEventsRepository eventsRepository,
            bool isFullVersion,
            int childId)
        {
            var widgetRoot = context.GetRemoteView(
                Resource.Layout.wide_widget,
                Resource.Layout.wide_widget_dark);

            if (isFullVersion)
            {
                if (childId == 0)
                {
                    ShowNoProfileMessage(context, widgetRoot);
                }
                else
                {
                    // Same state choice as the small widget. Events are loaded only when a sleep
                    // panel is shown.
                    var sleepList = WidgetCommon.GenerateSleepList(sleepFacade, DateTime.Today, childId);
                    if (sleepList.Any())
                    {
                        var item = sleepList[0];
                        if (item is ISleep currentSleep)
                        {
                            var sleepFoodDbs = WidgetCommon.GetEventsBySleep(
                                eventsRepository,
                                currentSleep.Id,
                                childId);
                            ShowSleepMessage(
                                context,
                                widgetRoot,
                                widgetId,
                                currentSleep,
                                sleepFoodDbs);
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
                        // Nothing is recorded today, so yesterday's last item is checked. Only a
                        // night sleep that is still relevant carries over.
                        sleepList = WidgetCommon.GenerateSleepList(sleepFacade, DateTime.Today.AddDays(-1), childId);

                        if (sleepList.Any())
                        {
                            var item = sleepList[0];
                            if (item is ISleep currentSleep && currentSleep.IsNight)
                            {
                                var sleepFoodDbs = WidgetCommon.GetEventsBySleep(eventsRepository,
                                    currentSleep.Id,
                                    childId);
                                ShowSleepMessage(
                                    context,
                                    widgetRoot,
                                    widgetId,
                                    currentSleep,
                                    sleepFoodDbs);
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

            var time = $"{DateTime.Today:dd MMM}, {DateTime.Now:HH:mm}";

            widgetRoot.SetTextViewText(Resource.Id.datetimeTextView, time);

            return widgetRoot;
        }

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

        // Fills the sleep panel and binds the event list to WideWidgetService. The events are
        // handed over serialized in the intent, not queried by the service.
        private void ShowSleepMessage(
            Context context,
            RemoteViews widgetRoot,
            int widgetId,
            IDurationItem currentSleep,
            SleepFoodDb[] sleepFoodDbs)
        {
            widgetRoot.SetViewVisibility(Resource.Id.sleepMessageLayout, ViewStates.Visible);
            widgetRoot.SetTextViewText(Resource.Id.sleepMessageTextView, context.GetText(Resource.String.label_sleep));
            string message = WidgetCommon.GetSleepMessage(context, currentSleep);
            widgetRoot.SetTextViewText(
                Resource.Id.sleepMessageDescriptionTextView,
                WidgetCommon.GetSpannableString(message));
            widgetRoot.SetTextViewText(Resource.Id.stopButton, context.GetText(Resource.String.label_appWidget_wokeUp));
            widgetRoot.SetTextViewText(Resource.Id.eventsTextView, context.GetText(Resource.String.label_events));
            widgetRoot.SetTextViewText(Resource.Id.createButton, context.GetText(Resource.String.label_create));
            // The application context and an explicit package keep the adapter intent pointed at
            // this app's own service.
            var serviceIntent = new Intent(Platform.AppContext, typeof(WideWidgetService));
            serviceIntent.SetPackage(Platform.AppContext.PackageName);
            // The widget id makes each widget's adapter intent distinct, so instances do not share
            // one cached list.
            serviceIntent.PutExtra("appWidgetId", widgetId);
            // Events are sent newest first, so the latest one sits at the top of the stack. Their
            // JSON has to deserialize back to SleepFoodDb[] on the service side.
            var serializeEvents = JsonSerializer.Serialize(sleepFoodDbs
                .OrderByDescending(x => x.StartDate)
                .ToArray());
            serviceIntent.PutExtra("events", serializeEvents);
            widgetRoot.SetRemoteAdapter(Resource.Id.remoteItemStackView, serviceIntent);
            widgetRoot.SetViewVisibility(Resource.Id.trialMessageLayout, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.childMessageTextView, ViewStates.Gone);
            widgetRoot.SetViewVisibility(Resource.Id.messageLayout, ViewStates.Gone);
        }

        private static void AddHandlers(
            Context context,
            RemoteViews widgetRoot,
            int widgetId)
        {
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.beginButton,
                WidgetCommon.GetPendingIntent(context, typeof(WidgetWide), "BeginSleepClickTag", widgetId));
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.stopButton,
                WidgetCommon.GetPendingIntent(context, typeof(WidgetWide), "StopSleepClickTag", widgetId));
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.createButton,
                WidgetCommon.GetPendingIntent(context, typeof(WidgetWide), "CreateEventTag", widgetId));
            widgetRoot.SetOnClickPendingIntent(
                Resource.Id.updateButton,
                WidgetCommon.GetPendingIntent(context, typeof(WidgetWide), "RefreshClickTag", widgetId));

            // The widget id is added to the launch intent as an extra. All widgets share request
            // code 0 and Intent.filterEquals ignores extras, so the system reuses one
            // PendingIntent for every widget.
            var startApp = new Intent(context, typeof(SplashActivity));
            startApp.PutExtra("appWidgetId", widgetId);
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
