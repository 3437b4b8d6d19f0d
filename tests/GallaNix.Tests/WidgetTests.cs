using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Appwidget;
using Android.StandIn;
using Android.Text;
using Android.Views;
using Android.Widget;
using GallaNix.Areas.Settings.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Droid;
using GallaNix.Droid.Infrastructure.Widget;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using Plugin.InAppBilling;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using Xunit;
using Id = GallaNix.Droid.Resource.Id;

namespace GallaNix.Tests
{
    /// <summary>
    /// The small widget, the wide widget, widget settings and pinning.
    /// A sleep begun from the widget starts now; tests that need an older start move it back,
    /// so near midnight such a sleep may belong to yesterday's night (the widget then finds it
    /// through yesterday's list, as it does on a phone).
    /// </summary>
    public class WidgetTests
    {
        /// <summary>
        /// One widget is drawn idle, running and idle again, and the stored sleep is checked
        /// between the clicks.
        /// </summary>
        [Fact]
        public void SmallWidgetStartsAndStopsASleepAndRedraws()
        {
            StartFullWithChild();
            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));
            Assert.Equal("Awake", Text(id, Id.messageTitleTextView));
            Assert.Equal("No data yet", Text(id, Id.messageDescriptionTextView));
            Assert.Equal("Fell asleep", Text(id, Id.beginButton));

            Views(id).Click(Id.beginButton);

            var sleep = OpenSleep();
            Assert.Equal(FastContainer.Resolve<ISleepPlaceRepository>().GetFirstPlace().Id, sleep.Place);
            Assert.Equal(ViewStates.Visible, Views(id).Visibility[Id.sleepMessageLayout]);
            Assert.Equal("Sleeping", Text(id, Id.sleepMessageTextView));
            // The sleep began on this click, so its duration is still under a minute.
            Assert.Equal("less than a minute", Text(id, Id.sleepMessageDescriptionTextView));
            Assert.Equal("Woke up", Text(id, Id.stopButton));
            // Only the leading day, short month, comma and space are checked, because the rest
            // depends on the clock.
            Assert.StartsWith($"{DateTime.Today:dd MMM}, ", Text(id, Id.datetimeTextView));

            Views(id).Click(Id.stopButton);

            Assert.NotNull(FastContainer.Resolve<ISleepRepository>().GetById(sleep.Id).EndTime);
            Assert.Equal(ViewStates.Visible, Views(id).Visibility[Id.messageLayout]);
            Assert.Equal(ViewStates.Gone, Views(id).Visibility[Id.sleepMessageLayout]);
        }

        /// <summary>
        /// Without the full version the trial text shows even when there is a child; with the full
        /// version but no child, the child text shows instead.
        /// </summary>
        [Theory]
        [InlineData(false, true, Id.trialMessageLayout, "The widget is available in the full version")]
        [InlineData(true, false, Id.childMessageTextView, "Add a child profile in the app")]
        public void SmallWidgetShowsTheTrialOrTheNoChildText(bool full, bool child, int viewId, string text)
        {
            AppHost.Start();
            if (child)
                AddChild();
            if (full)
                BuyFullVersion();

            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));

            Assert.Equal(ViewStates.Visible, Views(id).Visibility[viewId]);
            Assert.Equal(text, Text(id, viewId));
            Assert.Equal(ViewStates.Gone, Views(id).Visibility[Id.messageLayout]);
        }

        [Theory]
        [InlineData(typeof(WidgetSmall))]
        [InlineData(typeof(WidgetWide))]
        public void ATapAfterTheChildWasRemovedStartsNoSleepAndThrowsNothing(Type widget)
        {
            StartFullWithChild();
            var id = AppWidgetManager.Current.AddWidget(widget);
            var children = FastContainer.Resolve<IChildRepository>();
            // The child is removed after the widget was drawn, so the widget still shows a begin
            // button for a child that no longer exists.
            children.Remove(children.FindSelected().Id);

            Views(id).Click(Id.beginButton);

            Assert.False(FastContainer.Resolve<ISleepRepository>().HasSleeps());
        }

        [Fact]
        public void TheMinuteAlarmRedrawsARunningSleepWithItsDuration()
        {
            StartFullWithChild();
            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));
            Views(id).Click(Id.beginButton);
            var sleep = OpenSleep();
            // Moving the start 125 minutes back gives the "2 h 5 min" expected below.
            sleep.StartTime = sleep.StartTime.AddMinutes(-125);
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);

            // A count above zero proves the running sleep had set a minute alarm.
            Assert.True(AlarmManager.Current.FireAll() > 0);

            var description = (SpannableString)Views(id).Texts[Id.sleepMessageDescriptionTextView];
            Assert.Equal("2 h 5 min", description.ToString());
            // In "2 h 5 min" the "2" sits at index 0 and the "5" at index 4, and each number
            // carries two spans.
            Assert.Equal(new[] { 0, 0, 4, 4 }, description.Spans.Select(s => s.Start));
            // Firing the alarm sets it again, so the duration keeps updating.
            Assert.NotEmpty(AlarmManager.Current.Alarms);
        }

        [Theory]
        [InlineData("en", "Awake", "Fell asleep")]
        [InlineData("ru", "Бодрствует", "Уснул")]
        public void WidgetTextsFollowTheAppLanguage(string language, string title, string button)
        {
            StartFullWithChild();
            // The language is set before the widget is added, so the first drawing already uses
            // it.
            LanguageSettings.SelectedLanguage = language;

            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));

            Assert.Equal(title, Text(id, Id.messageTitleTextView));
            Assert.Equal(button, Text(id, Id.beginButton));
        }

        [Fact]
        public void EachSmallWidgetsButtonRedrawsThatWidget()
        {
            StartFullWithChild();
            AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));
            var second = AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));

            // Only the second widget is clicked, so its button must carry its own widget id to
            // redraw it.
            Views(second).Click(Id.beginButton);

            Assert.Equal("Sleeping", Text(second, Id.sleepMessageTextView));
        }

        [Fact]
        public void WideWidgetListsTheEventsItCreatesOnTheRunningSleep()
        {
            StartFullWithChild();
            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetWide));
            Views(id).Click(Id.beginButton);
            Assert.Equal("Events", Text(id, Id.eventsTextView));
            Assert.Equal("Add", Text(id, Id.createButton));

            Views(id).Click(Id.createButton);

            var sleep = OpenSleep();
            var saved = Assert.Single(FastContainer.Resolve<IEventsRepository>().GetEventsBySleep(sleep.Id, sleep.ChildId));
            Assert.Equal(2, saved.Type);
            // Rows are keyed by widget id and list view, and the one created event appears as the
            // only row.
            var row = Assert.Single(AppWidgetManager.Current.AdapterRows[(id, Id.remoteItemStackView)]);
            Assert.Equal("Event", row.GetText(Id.eventTypeTextView));
            Assert.Equal(saved.StartDate.ToString("HH:mm"), row.GetText(Id.eventTimeTextView));
        }

        [Fact]
        public void CreateWithoutARunningSleepAddsNoEvent()
        {
            StartFullWithChild();
            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetWide));

            Views(id).Click(Id.createButton);

            Assert.False(FastContainer.Resolve<GallaNix.DAL.DbContext>().Connection.Table<GallaNix.DAL.Models.Events.SleepFoodDb>().Any());
            Assert.Equal(ViewStates.Visible, Views(id).Visibility[Id.messageLayout]);
        }

        [Fact]
        public void ChoosingTheDarkThemeRedrawsTheWidgetsDarkWhenTheAppSleeps()
        {
            StartFullWithChild();
            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetSmall));
            // The light layout is confirmed first, so the later dark layout shows a real change.
            Assert.Equal(Resource.Layout.small_widget, Views(id).LayoutId);
            var settings = OpenWidgetSettings();

            settings.SelectItemCommand.Execute(settings.Items.Single(i => i.Id == (int)ThemeEnum.Dark));
            Assert.Equal(ThemeEnum.Dark, WidgetSettings.WidgetTheme);
            Assert.Equal("widget_small_dark_preview", ((FileImageSource)settings.SmallWidgetPreview).File);

            // The test expects the dark layout only after the activity pauses and stops, which is
            // when the app goes to sleep.
            var activity = AndroidHost.CurrentActivity;
            activity.PerformPause();
            activity.PerformStop();

            Assert.Equal(Resource.Layout.small_widget_dark, Views(id).LayoutId);
        }

        /// <summary>
        /// Light is never dark, Dark and Manual always are, and Auto follows the system theme.
        /// </summary>
        [Theory]
        [InlineData(ThemeEnum.Light, false, false)]
        [InlineData(ThemeEnum.Dark, false, true)]
        [InlineData(ThemeEnum.Manual, false, true)]
        [InlineData(ThemeEnum.Auto, false, false)]
        [InlineData(ThemeEnum.Auto, true, true)]
        public void TheWidgetThemeChoosesTheLayout(ThemeEnum theme, bool systemDark, bool dark)
        {
            StartFullWithChild();
            WidgetSettings.WidgetTheme = theme;
            // Because the dark period starts at midnight, the Manual row expects dark whatever
            // hour the test runs.
            WidgetSettings.WidgetDarkModeStart = "00:00:00";
            FormsHost.RequestedTheme = systemDark ? OSAppTheme.Dark : OSAppTheme.Light;

            var id = AppWidgetManager.Current.AddWidget(typeof(WidgetWide));

            Assert.Equal(dark ? Resource.Layout.wide_widget_dark : Resource.Layout.wide_widget, Views(id).LayoutId);
        }

        [Fact]
        public void PinningAsksTheLauncherForTheChosenWidget()
        {
            StartFullWithChild();
            var settings = OpenWidgetSettings();
            Assert.True(settings.IsWidgetPinningSupported);

            settings.PinSmallWidgetCommand.Execute(null);
            Assert.Equal(typeof(WidgetSmall), AppWidgetManager.Current.PinRequests.Last().Type);
            settings.PinWideWidgetCommand.Execute(null);
            Assert.Equal(typeof(WidgetWide), AppWidgetManager.Current.PinRequests.Last().Type);
        }

        [Fact]
        public void TheBatteryCheckReadsTheExemptionAndOpensItsSettings()
        {
            StartFullWithChild();
            var settings = OpenWidgetSettings();
            Assert.True(settings.IsGoToSettingsVisible);
            // The text is kept from before the exemption so it can be compared after it.
            var notIgnored = settings.BatteryText;

            settings.GoToBatterySettings.Execute(null);
            Assert.Equal(Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings, AndroidHost.StartedActivities.Last().Action);

            // The view model reads the exemption on each access, so no refresh is needed here.
            AndroidHost.IgnoringBatteryOptimizations.Add(AndroidHost.PackageName);
            Assert.False(settings.IsGoToSettingsVisible);
            Assert.NotEqual(notIgnored, settings.BatteryText);
        }

        private static void StartFullWithChild()
        {
            AppHost.Start();
            AddChild();
            // The child is added after the first start, so a restart is needed for the app to open
            // on that child.
            AppHost.Restart();
            AppHost.Settle();
            BuyFullVersion();
        }

        private static void AddChild()
        {
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true });
        }

        private static void BuyFullVersion()
        {
            // Earlier purchases are cleared, so the restore sees only the full version.
            BillingStandIn.Clear();
            BillingStandIn.AddPurchase(BillingNames.SleepTrackerFullVersionNew, ItemType.InAppPurchase);
            AppHost.Wait(FastContainer.Resolve<IBillingFacade>().RestoreAsync());
        }

        private static WidgetSettingsViewModel OpenWidgetSettings()
        {
            // The page is settled before its binding context is read.
            AppHost.Wait(Shell.Current.GoToAsync(Routes.WidgetSettingsPage));
            AppHost.Settle();
            return (WidgetSettingsViewModel)AppHost.CurrentPage.BindingContext;
        }

        private static SleepItemDb OpenSleep()
        {
            var repository = FastContainer.Resolve<ISleepRepository>();
            var childId = FastContainer.Resolve<IChildRepository>().FindSelected().Id;
            return repository.GetSleepWithoutEnd(new SleepSearchCriteria { Date = DateTime.Today, ChildId = childId })
                ?? repository.GetSleepWithoutEnd(new SleepSearchCriteria { Date = DateTime.Today.AddDays(-1), ChildId = childId });
        }

        /// <summary>
        /// The views are looked up on each call, so an assertion always sees the latest redraw.
        /// </summary>
        private static RemoteViews Views(int id) => AppWidgetManager.Current.Views[id];

        private static string Text(int id, int viewId) => Views(id).GetText(viewId);
    }
}
