using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.Billing.ViewModels;
using GallaNix.Areas.SleepStats.ViewModels;
using Plugin.InAppBilling;
using GallaNix.Areas.SleepStats.Controls.Chart;
using Syncfusion.SfChart.XForms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Areas.SleepEditor.ViewModels;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Controls.Dialogs;
using Rg.Plugins.Popup.Services;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using GallaNix.Models.Enums;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using Xunit;

namespace GallaNix.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AppearanceLightDarkByTimeAndSystem()
        {
            var main = OpenMainSettings();
            main.GoToAppearanceSettingsCommand.Execute(null);
            AppHost.Settle();
            var vm = (AppearanceSettingsViewModel)AppHost.CurrentPage.BindingContext;

            // Selecting is done by tapping the row, the same path the user takes.
            Select(vm, ThemeEnum.Dark);
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            Select(vm, ThemeEnum.Light);
            Assert.Equal(OSAppTheme.Light, Application.Current.UserAppTheme);
            // The chosen theme is persisted in the settings, not only applied.
            Assert.Equal(ThemeEnum.Light, AppSettings.CurrentTheme);

            Select(vm, ThemeEnum.Manual);
            vm.DarkModeStart = new TimeSpan(21, 0, 0);
            vm.DarkModeEnd = new TimeSpan(7, 0, 0);
            var now = DateTime.Now.TimeOfDay;
            // The manual window 21:00 to 07:00 crosses midnight, so it is dark when now is at or
            // after 21:00 or at or before 07:00.
            Assert.Equal(now >= vm.DarkModeStart || now <= vm.DarkModeEnd ? OSAppTheme.Dark : OSAppTheme.Light, Application.Current.UserAppTheme);

            // The clock moves past the dark period's end (its bounds move to before now): the minute tick turns it light.
            AppSettings.DarkModeStart = new TimeSpan(23, 59, 59).ToString("c");
            AppSettings.DarkModeEnd = TimeSpan.Zero.ToString("c");
            FormsHost.FireTimers();
            Assert.Equal(DateTime.Now.TimeOfDay > TimeSpan.Zero ? OSAppTheme.Light : OSAppTheme.Dark, Application.Current.UserAppTheme);
            // A start of 00:00 makes every time of day dark.
            AppSettings.DarkModeStart = TimeSpan.Zero.ToString("c");
            FormsHost.FireTimers();
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);

            // Auto follows the theme the system asks for.
            FormsHost.RequestedTheme = OSAppTheme.Dark;
            Select(vm, ThemeEnum.Auto);
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            var activity = AndroidHost.CurrentActivity;
            activity.PerformPause();
            activity.PerformStop();
            // The system theme changes while the activity is stopped, and resuming must pick it
            // up.
            FormsHost.RequestedTheme = OSAppTheme.Light;
            activity.PerformStart();
            activity.PerformResume();
            Assert.Equal(OSAppTheme.Light, Application.Current.UserAppTheme);

            AppHost.Restart();
            // Auto is persisted across a restart.
            Assert.Equal(ThemeEnum.Auto, AppSettings.CurrentTheme);
        }

        private static void Select(AppearanceSettingsViewModel vm, ThemeEnum theme)
        {
            Tap(AppThemeHelper.GetThemeTitle(theme));
        }

        [Theory]
        [InlineData("de", "DE", "en", "US", "Settings")]
        [InlineData("ru", "UA", "ru", "UA", "Настройки")]
        public void FirstStartStoresTheDeviceLanguageIfTheAppHasIt(string deviceLanguage, string deviceCountry, string language, string country, string settingsText)
        {
            // The locale is set on Resetting so that it is in place before the app reads it at
            // start-up.
            void SetLocale() => Java.Util.Locale.Default = new Java.Util.Locale(deviceLanguage, deviceCountry);
            AndroidHost.Resetting += SetLocale;
            try
            {
                AppHost.Start();
            }
            finally
            {
                // The handler is removed even if the start throws, so later tests do not get this
                // locale.
                AndroidHost.Resetting -= SetLocale;
            }

            Assert.Equal((language, country), (LanguageSettings.SelectedLanguage, LanguageSettings.SelectedCountry));
            Assert.Equal(settingsText, LocalizedResources.Settings);
        }

        [Fact]
        public void ChoosingRussianStoresRuRuAndTheAppIsRussianAfterARestart()
        {
            var main = OpenMainSettings();
            Assert.Equal("English", main.SelectedLanguage);
            Assert.Equal("Settings", LocalizedResources.Settings);
            main.GoToLanguageSettingsCommand.Execute(null);
            AppHost.Settle();

            Tap("русский (Россия)");
            Assert.Equal(("ru", "RU"), (LanguageSettings.SelectedLanguage, LanguageSettings.SelectedCountry));
            // Changing the language warns that a restart is needed.
            Assert.Equal(LocalizedResources.Settings_Language_Warning, FormsHost.Alerts.Last().Message);

            AppHost.Restart();
            Assert.Equal("Настройки", LocalizedResources.Settings);
            // The tab title at index 2 is localized only after the restart.
            Assert.Equal("Настройки", Shell.Current.CurrentItem.Items[2].Title);
        }

        [Fact]
        public void SwitchesHidePlacesAndTagsAndTheNightStartMakesANewSleepANightSleep()
        {
            StartWithChild();
            var list = (SleepListViewModel)AppHost.CurrentPage.BindingContext;
            Run(list, list.StartStopSleepCommand);
            // Places are shown by default.
            Assert.True(list.SleepListItems.OfType<SleepItemViewModel>().Single().IsSleepPlaceVisible);

            var main = OpenMainSettings(start: false);
            main.ShowSleepPlaces = false;
            main.ShowTags = false;
            // A day ending at 00:00 puts every start time in the night, so the next sleep is a
            // night sleep.
            main.AutoDayEnd = TimeSpan.Zero;
            AppHost.Wait(Shell.Current.GoToAsync("//tab_list/list"));
            // A null command only waits until the list is idle after returning to it.
            Run(list, null);
            Assert.False(list.SleepListItems.OfType<SleepItemViewModel>().Single().IsSleepPlaceVisible);

            Run(list, list.StartStopSleepCommand);
            Run(list, list.AddSleepToolbarCommand);
            var editor = (SleepEditorViewModel)AppHost.CurrentPage.BindingContext;
            Assert.False(editor.IsSleepPlacesVisible || editor.IsTagsVisible);
            AppHost.Wait(Shell.Current.GoToAsync(".."));

            Run(list, list.StartStopSleepCommand);
            Run(list, list.StartStopSleepCommand);
            // A day from 00:00 to one tick before 24:00 covers every time, so the next sleep is a
            // day sleep.
            main.AutoDayEnd = TimeSpan.FromDays(1) - TimeSpan.FromTicks(1);
            main.AutoDayStart = TimeSpan.Zero;
            AppHost.Wait(Shell.Current.GoToAsync("//tab_list/list"));
            Run(list, null);
            Run(list, list.StartStopSleepCommand);
            var sleeps = FastContainer.Resolve<ISleepRepository>().GetAll().OrderBy(x => x.Id).ToArray();
            Assert.Equal(new[] { true, false }, sleeps.Skip(1).Select(x => x.IsNight));
            // Places are hidden, so the new sleep gets none.
            Assert.Null(sleeps[2].Place);
        }

        [Fact]
        public void KnowledgeBaseAddsRenamesReordersAndDeletesPlacesAndTags()
        {
            var main = OpenMainSettings();
            main.GoToKnowledgeBaseSettingsCommand.Execute(null);
            var kb = (KnowledgeBaseSettingsViewModel)AppHost.CurrentPage.BindingContext;
            Run(kb, null);

            SaveInDialog<SleepPlaceEditorDialogViewModel>(kb.AddCommand, vm => vm.Comment = "Grandma");
            Assert.Equal("Grandma", kb.SleepPlaces[0].Header);
            SaveInDialog<SleepPlaceEditorDialogViewModel>(kb.AddCommand, vm => vm.Comment = "grandma");
            // Names are compared without case, so "grandma" is refused with a message dialog.
            Assert.IsType<MessageDialog>(PopupNavigation.Instance.PopupStack.Single());
            AppHost.Wait(PopupNavigation.Instance.PopAllAsync());
            SaveInDialog<SleepPlaceEditorDialogViewModel>(kb.SleepPlaces[0].EditCommand, vm => vm.Comment = "Granny", kb.SleepPlaces[0]);
            // Three default places plus Grandma, renamed to Granny in place, make 4.
            Assert.Equal(4, kb.SleepPlaces.Count);

            var last = kb.SleepPlaces.Last();
            kb.SleepPlaces[0].DropCommand.Execute(kb.SleepPlaces[0]);
            last.DragStartingCommand.Execute(last);
            kb.SleepPlaces[0].DropCommand.Execute(kb.SleepPlaces[0]);
            // Dragging the last place onto the first moves it to the top, and the stored Order
            // must follow the list.
            last.DropCompletedCommand.Execute(null);
            AppHost.Settle();
            var places = FastContainer.Resolve<ISleepPlaceRepository>().GetAll().OrderBy(x => x.Order).Select(x => x.Header).ToArray();
            Assert.Equal(kb.SleepPlaces.Select(x => x.Header), places);
            Assert.Equal(new[] { last.Header, "Granny" }, places.Take(2));

            kb.SelectedSegment = 1;
            SaveInDialog<TagEditorDialogViewModel>(kb.AddCommand, vm => vm.Header = "Teeth");
            Assert.Equal("Teeth", kb.SleepTags[0].Header);
            SaveInDialog<TagEditorDialogViewModel>(kb.AddCommand, vm => vm.Header = "teeth");
            // The duplicate "teeth" is not added: two default tags plus Teeth make 3.
            Assert.Equal(3, FastContainer.Resolve<ISleepTagRepository>().GetAll().Length);
            AppHost.Wait(PopupNavigation.Instance.PopAllAsync());

            // A tag used by a sleep is deleted after the user confirms, with its relations and no other.
            var sleeps = FastContainer.Resolve<ISleepRepository>();
            var sleep = new SleepItemDb { ChildId = FastContainer.Resolve<IChildRepository>().GetAll()[0].Id, StartTime = DateTime.Today, Place = kb.SleepPlaces[0].Id };
            sleeps.AddOrUpdate(sleep);
            var relations = FastContainer.Resolve<ISleepRelationsRepository>();
            var tag = kb.SleepTags.OrderBy(x => x.Id).First();
            var other = kb.SleepTags.First(x => x.Id != tag.Id);
            relations.Add(new SleepToSleepTagRelationDb { SleepId = sleep.Id, TagId = other.Id });
            relations.Add(new SleepToSleepTagRelationDb { SleepId = sleep.Id, TagId = tag.Id });
            tag.RemoveCommand.Execute(tag);
            AppHost.Settle();
            // No answer was queued, so the action sheet is dismissed and the tag stays.
            Assert.Contains(tag.Id, kb.SleepTags.Select(x => x.Id));
            FormsHost.ActionSheetAnswers.Enqueue(LocalizedResources.Common_Remove);
            tag.RemoveCommand.Execute(tag);
            AppHost.Settle();
            Assert.DoesNotContain(tag.Id, kb.SleepTags.Select(x => x.Id));
            // Only the deleted tag's relation is removed, and the other tag's relation survives.
            Assert.Equal(new[] { other.Id }, relations.GetAll().Select(x => x.TagId));

            // So is a place used by a sleep; the sleep loses its place.
            var place = kb.SleepPlaces[0];
            place.RemoveCommand.Execute(place);
            AppHost.Settle();
            // The alert was not confirmed, so all 4 places remain.
            Assert.Equal(4, kb.SleepPlaces.Count);
            FormsHost.AlertAnswers.Enqueue(true);
            place.RemoveCommand.Execute(place);
            AppHost.Settle();
            Assert.DoesNotContain(place.Id, kb.SleepPlaces.Select(x => x.Id));
            Assert.Null(sleeps.GetAll().Single().Place);
        }

        [Fact]
        public void StatisticsSettingsAreStoredAndTheSleepListFollowsItsOwn()
        {
            var main = OpenMainSettings();
            main.GoToChartSettingsCommand.Execute(null);
            AppHost.Settle();
            var chart = (ChartSettingsViewModel)AppHost.CurrentPage.BindingContext;
            chart.IsNightSleepLabelsVisible = true;
            chart.IsNightSleepVisible = false;
            // Hiding night sleep also switches off the settings that depend on it.
            Assert.False(chart.IsNightSleepForLastPeriodVisible || chart.IsNightSleepLabelsVisible);
            AppHost.Wait(Shell.Current.GoToAsync(".."));

            main.GoToSleepListSettingsCommand.Execute(null);
            var listSettings = (SleepListSettingsViewModel)AppHost.CurrentPage.BindingContext;
            Run(listSettings, null);
            var first = listSettings.Items.First(x => x.IsEnabled);
            Run(listSettings, first.EnableDisableCommand, first);
            Assert.False(listSettings.Items.Single(x => x.Header == first.Header).IsEnabled);
            AppHost.Wait(Shell.Current.GoToAsync(".."));

            main.GoToSleepTableSettingsCommand.Execute(null);
            var review = (ShortReviewStatsSettingsViewModel)AppHost.CurrentPage.BindingContext;
            Run(review, review.ResetAllSettingsCommand);
            Assert.All(review.Items, x => Assert.False(string.IsNullOrEmpty(x.Header)));
            AppHost.Wait(Shell.Current.GoToAsync(".."));

            AppHost.Wait(Shell.Current.GoToAsync(Routes.RatioDiagramSettingsPage));
            ((RatioDiagramSettingsViewModel)AppHost.CurrentPage.BindingContext).RemoveEmptyDays = true;

            // A sleep is added so that the list has statistics to show after the restart.
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = FastContainer.Resolve<IChildRepository>().GetAll()[0].Id, StartTime = DateTime.Today, EndTime = DateTime.Today.AddMinutes(1) });
            AppHost.Restart();
            Assert.False(ChartSettings.IsNightSleepVisible || ChartSettings.IsNightSleepLabelsVisible);
            Assert.True(RatioDiagramSettings.RatioDiagramRemoveEmptyDays);
            // The disabled row is persisted, looked up by its Id.
            Assert.False(FastContainer.Resolve<ISleepListSettingsRepository>().GetAll().Single(x => x.Id == first.InnerItem.Id).IsEnabled);
            var list = (SleepListViewModel)AppHost.CurrentPage.BindingContext;
            Run(list, null);
            Assert.DoesNotContain(first.Header, list.SleepListItems.OfType<ISleepStatistic>().Select(x => x.Text));
            // The list still shows its other statistics, only without the disabled one.
            Assert.NotEmpty(list.SleepListItems.OfType<ISleepStatistic>());
        }

        [Fact]
        public void ASeriesSwitchedOffInChartSettingsIsHiddenOnTheStatsChart()
        {
            StartWithChild();
            // ChildId 1 is the first child created on the fresh database.
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = 1, StartTime = DateTime.Today.AddDays(-2).AddHours(10), EndTime = DateTime.Today.AddDays(-2).AddHours(11) });
            var shown = Shell.Current.GoToAsync("//table");
            AppHost.Until(() => shown.IsCompleted && AppHost.CurrentPage.BindingContext is SleepStatsViewModel { IsInitCompleted: true });
            var stats = (SleepStatsViewModel)AppHost.CurrentPage.BindingContext;
            BillingStandIn.AddPurchase("babysleeptracker_fullversion", ItemType.InAppPurchase);
            stats.BuyCommand.Execute(null);
            AppHost.Until(() => AppHost.CurrentPage.BindingContext is BillingViewModel);
            ((BillingViewModel)AppHost.CurrentPage.BindingContext).RestoreCommand.Execute(null);
            AppHost.Until(() => App.IsFullVersion);
            AppHost.Wait(Shell.Current.GoToAsync(".."));
            stats.ShowChangeModeMenuCommand.Execute(null);
            AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count > 0);
            // Parameter 5 is the sheet item that switches the statistics to the chart.
            var item = AppHost.Descendants(PopupNavigation.Instance.PopupStack.Last()).Select(x => x.BindingContext).OfType<BottomSheetItem>().First(x => (int)x.CommandParameter == 5);
            item.Command.Execute(item.CommandParameter);
            AppHost.Until(() => stats.IsChartActive && !PopupNavigation.Instance.PopupStack.Any());
            var chart = AppHost.Descendants(AppHost.Descendants(AppHost.CurrentPage).OfType<ChartRootControl>().Single()).OfType<SfChart>().Single();
            // Before any change, the night sleep series is visible and the total sleep labels are
            // shown.
            Assert.True(chart.Series[2].IsVisible && chart.Series[0].DataMarker.ShowLabel);

            var main = OpenMainSettings(start: false);
            main.GoToChartSettingsCommand.Execute(null);
            AppHost.Settle();
            var settings = (ChartSettingsViewModel)AppHost.CurrentPage.BindingContext;
            settings.IsNightSleepVisible = false;
            settings.IsTotalSleepLabelsVisible = false;
            AppHost.Wait(Shell.Current.GoToAsync("//table"));
            AppHost.Settle();
            // Switching night sleep off hides its series on the chart that already exists, without
            // reopening it.
            Assert.Equal(new[] { true, false, false, false, true, false, true, false }, chart.Series.Select(x => x.IsVisible));
            Assert.False(chart.Series[0].DataMarker.ShowLabel);
        }

        private static void SaveInDialog<TViewModel>(System.Windows.Input.ICommand open, Action<TViewModel> edit, object parameter = null)
        {
            open.Execute(parameter);
            AppHost.Settle();
            var vm = (TViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            edit(vm);
            ((dynamic)vm).SaveCommand.Execute(null);
            AppHost.Settle();
        }

        /// <summary>Waits until the view model is idle, executes the command and waits until it is done.</summary>
        private static void Run(XamarinForms.Core.ViewModels.ViewModelBase vm, System.Windows.Input.ICommand command, object parameter = null)
        {
            bool Busy() => vm.InputTransparent || vm.IsAnimationVisible || !vm.IsInitCompleted;
            // Each wait is at most 100 × 50 ms, which is 5 s.
            for (var i = 0; i < 100 && Busy(); i++)
                AppHost.Settle(50);
            // A null command only waits until the view model is idle.
            command?.Execute(parameter);
            for (var i = 0; i < 100 && Busy(); i++)
                AppHost.Settle(50);
        }

        /// <summary>Taps the settings row with this text on the current page.</summary>
        private static void Tap(string text)
        {
            // Single fails if no row, or more than one row, has this text.
            var row = AppHost.Descendants(AppHost.CurrentPage).OfType<SettingsSelectableView>().Single(r => r.Text == text);
            var command = TouchEffect.GetCommand(row);
            Assert.NotNull(command);
            command.Execute(TouchEffect.GetCommandParameter(row));
            AppHost.Settle();
        }

        private static void StartWithChild(int months = 6)
        {
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-months) });
            AppHost.Restart();
        }

        private static MainSettingsViewModel OpenMainSettings(bool start = true)
        {
            // Passing false keeps the app and its data from the test so far.
            if (start)
                StartWithChild();
            AppHost.Wait(Shell.Current.GoToAsync("//profiles"));
            AppHost.Settle();
            ((MiscViewModel)AppHost.CurrentPage.BindingContext).GoToSettingsCommand.Execute(null);
            AppHost.Settle();
            return (MainSettingsViewModel)AppHost.CurrentPage.BindingContext;
        }
    }
}
