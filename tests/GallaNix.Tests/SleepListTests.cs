using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Ads;
using Android.StandIn;
using GallaNix.Areas.SleepEditor.Views;
using GallaNix.Areas.SleepList.Controls;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepList.ViewModels.Dialogs;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.Areas.SleepList.Views.Dialogs;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Controls.Dialogs.BottomSheets;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.ViewModels;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>
    /// The sleep list of a day, starting and stopping a sleep, comment and tags from the
    /// list, and the list's statistics block.
    /// </summary>
    public class SleepListTests
    {
        /// <summary>
        /// Yesterday: its page is complete whatever the hour the tests run.
        /// </summary>
        private static readonly DateTime Day = DateTime.Today.AddDays(-1);

        // Last night 21:00-06:30 and the day's naps 09:00-10:30 and 13:00-14:00.
        private static SleepItemDb[] NightAndTwoNaps(DateTime day) => new[]
        {
            new SleepItemDb { ChildId = 1, StartTime = day.AddHours(-3), EndTime = day.AddHours(6.5), IsNight = true },
            new SleepItemDb { ChildId = 1, StartTime = day.AddHours(9), EndTime = day.AddHours(10.5), Place = 2 },
            new SleepItemDb { ChildId = 1, StartTime = day.AddHours(13), EndTime = day.AddHours(14) },
        };

        [Fact]
        public void DayListShowsNapsAndWakesThenLastNightUnderItsHeader()
        {
            // Yesterday's page holds at any hour; today's running wake is the next test's.
            var vm = StartWith(NightAndTwoNaps(Day));

            Execute(vm.PreviousDayCommand);

            // Rows above the statistics block are the day's sleeps, wakes and header.
            var rows = vm.SleepListItems.TakeWhile(x => x is not StatsHeaderItemViewModel).ToArray();
            // Rows run newest first. A wake fills each gap between sleeps, and last night follows
            // its own header. No wake is drawn after 14:00 on a past day.
            Assert.Equal(new[] { "S 13:00-14:00", "W 10:30-13:00", "S 09:00-10:30", "W 06:30-09:00", "H", "S 21:00-06:30" }, rows.Select(Describe));
            Assert.Equal(LocalizedResources.SleepList_LastNightSleeps, ((SleepListHeaderItemViewModel)rows[4]).Text);
            // Place 2 is shown as the pram.
            Assert.Equal(LocalizedResources.DreamPlace_Pram, rows.OfType<SleepItemViewModel>().Single(x => x.StartTime.Hour == 9).PlaceHeader);
        }

        [Fact]
        public void TodayEndsInTheRunningWakeAndTheMinuteTickBringsInANewSleep()
        {
            // A one-second nap halfway through today so far: a running wake follows it at any hour,
            // and it is shorter than the 23 hours past which the list draws none.
            var napStart = DateTime.Today.AddSeconds((int)(DateTime.Now - DateTime.Today).TotalSeconds / 2);
            var vm = StartWith(new SleepItemDb { ChildId = 1, StartTime = napStart, EndTime = napStart.AddSeconds(1) });
            var wake = Assert.IsType<WakeItemViewModel>(vm.SleepListItems.First());
            Assert.Equal(napStart.AddSeconds(1), wake.StartTime);
            // A running wake ends at the current time.
            Assert.True(DateTime.Now - wake.EndTime < TimeSpan.FromMinutes(1));

            // A sleep started a second ago with no end. Firing the timers runs the minute tick,
            // which brings it into the list without a restart.
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = 1, StartTime = DateTime.Now.AddSeconds(-1) });
            FormsHost.FireTimers();

            Assert.True(AppHost.Until(() => vm.SleepListItems.First() is SleepItemViewModel { EndTime: null }, 5000));
            Assert.Equal(LocalizedResources.SleepList_StopSleep, vm.FastActionHeader);
        }

        [Fact]
        public void DayMovesBackAndForthButNeverPastToday()
        {
            var vm = StartWith();

            // There is no next day after today.
            Execute(vm.NextDayCommand);
            Assert.Equal(DateTime.Today, vm.CurrentDate);

            Execute(vm.PreviousDayCommand);
            Execute(vm.PreviousDayCommand);
            Assert.Equal(DateTime.Today.AddDays(-2), vm.CurrentDate);
            Execute(vm.NextDayCommand);
            Assert.Equal(Day, vm.CurrentDate);

            // The picker writes the date through its binding, then Accept reloads.
            vm.CurrentDate = DateTime.Today.AddDays(3);
            Execute(vm.AcceptSelectedDateCommand);
            // A date later than today is clamped back to today on Accept.
            Assert.Equal(DateTime.Today, vm.CurrentDate);
            // The fast button shows on today's page.
            Assert.True(vm.IsFastButtonVisible);
        }

        [Theory]
        [InlineData("00:00:00", true, 2)]
        [InlineData("23:59:59", false, 3)]
        public void FastButtonStartsASleepOfTheNightBoundsKindInItsLastPlaceAndStopsIt(string nightStart, bool isNight, int place)
        {
            // A night from nightStart to 00:00: from midnight it holds every moment of the day,
            // from 23:59:59 (almost) none.
            var old = DateTime.Today.AddDays(-5);
            // Night bounds are set before the restart so the started app reads them.
            var vm = StartWith(() =>
                {
                    NightTimeHelper.NightTimeStart = TimeSpan.Parse(nightStart);
                    NightTimeHelper.NightTimeEnd = TimeSpan.Zero;
                },
                new SleepItemDb { ChildId = 1, StartTime = old.AddHours(-3), EndTime = old.AddHours(6), IsNight = true, Place = 2 },
                new SleepItemDb { ChildId = 1, StartTime = old.AddHours(9), EndTime = old.AddHours(10), Place = 3 });
            var sleeps = FastContainer.Resolve<ISleepRepository>();
            Assert.Equal(LocalizedResources.SleepList_StartSleep, vm.FastActionHeader);

            Execute(vm.StartStopSleepCommand);
            Assert.True(AppHost.Until(() => vm.FastActionHeader == LocalizedResources.SleepList_StopSleep, 5000));
            // The two stored sleeps take ids 1 and 2, so the started sleep is 3.
            var started = sleeps.GetById(3);
            Assert.True(DateTime.Now - started.StartTime < TimeSpan.FromMinutes(1));
            // A night takes the last night's place 2, and a day sleep the last nap's place 3.
            Assert.Equal((isNight, place, (DateTime?)null), (started.IsNight, started.Place, started.EndTime));

            Execute(vm.StartStopSleepCommand);
            Assert.True(AppHost.Until(() => vm.FastActionHeader == LocalizedResources.SleepList_StartSleep, 5000));
            Assert.True(sleeps.GetById(3).EndTime >= started.StartTime);
        }

        [Fact]
        public void ANightRunningSinceYesterdayShowsAsLastNightAndIsStoppedFromYesterdaysPage()
        {
            // Yesterday's 21:00 night still runs, so today's page shows it under the last-night
            // header with no end.
            var vm = StartWith(new SleepItemDb { ChildId = 1, StartTime = Day.AddHours(21), IsNight = true });
            Assert.Equal(new[] { "H", "S 21:00--- --" }, vm.SleepListItems.TakeWhile(x => x is not StatsHeaderItemViewModel).Select(Describe));
            Assert.Equal(LocalizedResources.SleepList_StopSleep, vm.FastActionHeader);

            Execute(vm.PreviousDayCommand);
            Assert.True(vm.IsFastButtonVisible);
            Execute(vm.StartStopSleepCommand);
            // Once stopped, a past day has no running sleep and the button hides.
            Assert.True(AppHost.Until(() => !vm.IsFastButtonVisible, 5000));
            Assert.NotNull(FastContainer.Resolve<ISleepRepository>().GetById(1).EndTime);
        }

        [Fact]
        public void AddSleepWhileOneRunsOffersStopEditAddAndOtherwiseOpensTheEditor()
        {
            // A sleep started a second ago is running, so adding one offers choices instead of the
            // editor.
            var vm = StartWith(new SleepItemDb { ChildId = 1, StartTime = DateTime.Now.AddSeconds(-1) });

            Execute(vm.AddSleepToolbarCommand);
            Assert.Equal(new[] { LocalizedResources.DreamsViewModel_StopNow, LocalizedResources.DreamsViewModel_EditNow, LocalizedResources.DreamsViewModel_AddNow },
                SheetItems().Select(x => x.Text));
            TapSheet(LocalizedResources.DreamsViewModel_StopNow);
            Assert.True(AppHost.Until(() => FastContainer.Resolve<ISleepRepository>().GetById(1).EndTime != null, 5000));

            // With no sleep running, the editor opens at once.
            Execute(vm.AddSleepToolbarCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage is SleepEditorPage, 5000));
        }

        [Fact]
        public void RowMenuCommentAndTagsAreStoredAndShown()
        {
            var vm = StartWith(NightAndTwoNaps(Day));
            Execute(vm.PreviousDayCommand);

            OpenRowMenu(vm, 9, LocalizedResources.Comment);
            var comment = (CommentDialogViewModel)Popup<CommentDialog>().BindingContext;
            comment.Comment = "teething";
            Execute(comment.SaveCommand);
            // Nap can be null while the list reloads.
            Assert.True(AppHost.Until(() => Nap(vm, 9)?.Comment == "teething", 5000));
            // The 9:00 nap is the second stored sleep, id 2.
            Assert.Equal("teething", FastContainer.Resolve<ISleepRepository>().GetById(2).Comment);

            var tagsVm = OpenTags(vm);
            // Selecting every tag gives two relations, so two tags are preset.
            foreach (var tag in tagsVm.Tags)
                tagsVm.SelectTagCommand.Execute(tag);
            Execute(tagsVm.SaveCommand);
            Assert.True(AppHost.Until(() => Nap(vm, 9)?.Tags.Length == 2, 5000));
            Assert.Equal(2, FastContainer.Resolve<ITagsFacade>().GetRelationsForSleep(2).Length);

            // Choosing again replaces the relations; closing without saving keeps them.
            tagsVm = OpenTags(vm);
            // Selecting a chosen tag again clears it, leaving only the second.
            tagsVm.SelectTagCommand.Execute(tagsVm.Tags[0]);
            Execute(tagsVm.SaveCommand);
            Assert.True(AppHost.Until(() => Nap(vm, 9)?.Tags.Length == 1, 5000));
            tagsVm = OpenTags(vm);
            tagsVm.SelectTagCommand.Execute(tagsVm.Tags[0]);
            // Closing the dialog without Save leaves the stored relations as they were.
            AppHost.Wait(PopupNavigation.Instance.PopAsync());
            AppHost.Settle();
            Assert.Equal(new[] { tagsVm.Tags[1].Id }, FastContainer.Resolve<ITagsFacade>().GetRelationsForSleep(2).Select(x => x.TagId));
        }

        [Theory]
        [InlineData(true, IndicatorColorType.LessNorm)]
        [InlineData(false, IndicatorColorType.NoIndicator)]
        public void StatsBlockShowsTheDaysFiguresWithNormBadgesWhenIndicatorsAreOn(bool indicators, IndicatorColorType badge)
        {
            // A night from 20:40 yesterday to 06:00 today; its start is the night-begin figure.
            var evening = new SleepItemDb { ChildId = 1, StartTime = Day.AddHours(20).AddMinutes(40), EndTime = Day.AddHours(30), IsNight = true };
            var vm = StartWith(() => SleepListStatsSettings.ShowSleepIndicators = indicators, NightAndTwoNaps(Day).Append(evening).ToArray());
            Execute(vm.PreviousDayCommand);

            var figures = vm.SleepListItems.OfType<ISleepStatistic>().ToDictionary(x => x.GetType(), x => x.Value);
            var daySleep = (StatisticTimeSpanValue)figures[typeof(DaySleepStatistic)];
            // Naps 90 + 60 = 150 minutes, 2 of them, 75 on average. The wake after the night runs
            // 06:30-09:00, also 150 minutes.
            Assert.Equal((TimeSpan.FromMinutes(150), badge), (daySleep.Value, daySleep.ColorType));
            Assert.Equal(2, ((StatisticIntValue)figures[typeof(DaySleepCountStatistic)]).Value);
            Assert.Equal(TimeSpan.FromMinutes(150), ((StatisticTimeSpanValue)figures[typeof(WakeAfterNightStatisticsModel)]).Value);
            Assert.Equal(TimeSpan.FromMinutes(75), ((StatisticTimeSpanValue)figures[typeof(AverageDaySleepStatisticModel)]).Value);
            Assert.Equal(new TimeSpan(6, 30, 0), ((StatisticTimeSpanValue)figures[typeof(AwakeningTimeStatisticModel)]).Value);
            Assert.Equal(new TimeSpan(20, 40, 0), ((StatisticTimeSpanValue)figures[typeof(NightSleepBeginStatisticModel)]).Value);
        }

        [Fact]
        public void TappingAFigureOffersBuyOrAdAndOnceUnlockedComparesItWithTheDayBefore()
        {
            // Adds a 10:00-11:00 nap on the day before yesterday, 60 minutes of day sleep.
            var vm = StartWith(NightAndTwoNaps(Day).Append(new SleepItemDb { ChildId = 1, StartTime = Day.AddHours(-14), EndTime = Day.AddHours(-13) }).ToArray());
            Execute(vm.PreviousDayCommand);
            // The ad is scripted to earn its reward, and the action sheet answer choosing the ad
            // is queued before the tap.
            AdsHost.Rewarded = RewardedScript.EarnThenDismiss;
            FormsHost.ActionSheetAnswers.Enqueue(LocalizedResources.Common_ShowAdvertisement);

            var figure = vm.SleepListItems.OfType<DaySleepStatistic>().Single();
            Execute(figure.Command, figure);
            Assert.Contains(LocalizedResources.Common_BuyFullVersion, FormsHost.Alerts.Last().Buttons);
            // While locked, the tap only alerts and opens no dialog.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // Watching the rewarded ad unlocks the figures.
            Assert.True(AppHost.Until(() => App.IsRewardedAdsDisabled, 5000));

            Execute(figure.Command, figure);
            var cells = AppHost.Descendants(Popup<SleepListStatsInfoDialog>()).OfType<SleepListStatsInfoDialogCellControl>().Select(x => x.Data).ToArray();
            Assert.Equal(new[] { Day.AddDays(-1), Day }, cells.Select(x => x.Date));
            Assert.Equal(TimeSpan.FromMinutes(60), ((StatisticTimeSpanValue)cells[0].Value).Value);
            // The comparison holds 90 minutes, which matches yesterday's 150 less the 60 of the
            // day before.
            Assert.Equal(TimeSpan.FromMinutes(90), ((StatisticTimeSpanValue)cells[0].Comparsion).Value);
        }

        [Fact]
        public void OnlyEnabledRowsMakeFiguresAndTheyPairUpAsTiles()
        {
            var vm = StartWith(() => EnableRows(SleepListSettingsTypeEnum.TotalDaySleep, SleepListSettingsTypeEnum.DaySleepCount, SleepListSettingsTypeEnum.TotalWake), NightAndTwoNaps(Day));
            Execute(vm.PreviousDayCommand);
            // Figures follow the settings' order, not the order the rows were enabled in.
            Assert.Equal(new[] { typeof(DaySleepStatistic), typeof(TotalWakeStatistic), typeof(DaySleepCountStatistic) },
                vm.SleepListItems.OfType<ISleepStatistic>().Select(x => x.GetType()));

            // Tile mode pairs figures: three make two tiles, the second without a right one, and
            // no single figures stay in the list.
            Execute(vm.SleepListItems.OfType<StatsHeaderItemViewModel>().Single().ChangeModeCommand, true);
            var tiles = vm.SleepListItems.OfType<DoubleSleepStatisticContainer>().ToArray();
            Assert.Equal((2, true, false), (tiles.Length, tiles[1].RightStats == null, vm.SleepListItems.OfType<ISleepStatistic>().Any()));

            EnableRows();
            // The settings changed outside the model, so the list is refreshed by hand.
            vm.ForceRefresh();
            // With no row enabled, neither the statistics header nor tiles are shown.
            Assert.True(AppHost.Until(() => !vm.SleepListItems.OfType<StatsHeaderItemViewModel>().Any(), 5000));
            Assert.Empty(vm.SleepListItems.OfType<DoubleSleepStatisticContainer>());
        }

        /// <summary>
        /// A short text per row, so whole lists are compared at once.
        /// </summary>
        private static string Describe(object item) => item switch
        {
            SleepItemViewModel s => $"S {s.StartTimeString}-{s.EndTimeString}",
            WakeItemViewModel w => $"W {w.StartTime:HH:mm}-{w.EndTime:HH:mm}",
            SleepListHeaderItemViewModel => "H",
            _ => item.GetType().Name
        };

        private static SleepListViewModel StartWith(params SleepItemDb[] sleeps) => StartWith(null, sleeps);

        /// <summary>
        /// Starts the app, stores a six-month-old child, its sleeps and settings, and starts it
        /// again, which opens the child's sleep list for today.
        /// </summary>
        private static SleepListViewModel StartWith(Action settings, params SleepItemDb[] sleeps)
        {
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-6) });
            foreach (var sleep in sleeps)
                FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);
            // Settings are written after the data and before the restart, so the started app reads
            // them.
            settings?.Invoke();
            AppHost.Restart();
            SleepListViewModel vm = null;
            // The model is taken inside the wait, as soon as the page carries it.
            Assert.True(AppHost.Until(() => (vm = AppHost.CurrentPage?.BindingContext as SleepListViewModel) != null && vm.IsInitCompleted, 5000));
            return vm;
        }

        /// <summary>
        /// Runs a bound command and waits until the list's model is free again (its handlers
        /// hold InputTransparent while they work).
        /// </summary>
        private static void Execute(System.Windows.Input.ICommand command, object parameter = null)
        {
            command.Execute(parameter);
            AppHost.Settle();
            Assert.True(AppHost.Until(() => AppHost.CurrentPage?.BindingContext is not ViewModelBase { InputTransparent: true }, 5000));
        }

        /// <summary>
        /// Every settings row is written back: listed types on, all others off, so no types turns
        /// all rows off.
        /// </summary>
        private static void EnableRows(params SleepListSettingsTypeEnum[] types)
        {
            var rows = FastContainer.Resolve<ISleepListSettingsRepository>();
            var all = rows.GetAll();
            foreach (var row in all)
                row.IsEnabled = types.Contains((SleepListSettingsTypeEnum)row.Type);
            rows.AddOrUpdate(all);
        }

        private static T Popup<T>()
        {
            // Waits for the popup to open, then takes the topmost of that type.
            Assert.True(AppHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<T>().Any(), 5000));
            return PopupNavigation.Instance.PopupStack.OfType<T>().Last();
        }

        private static BottomSheetItem[] SheetItems() =>
            ((Layout<View>)Popup<BottomSheetDialogDroid>().FindByName<StackLayout>("stkRoot")).Children
                .Select(x => x.BindingContext).OfType<BottomSheetItem>().ToArray();

        private static void TapSheet(string text)
        {
            var item = SheetItems().Single(x => x.Text == text);
            Execute(item.Command, item.CommandParameter);
        }

        private static SleepItemViewModel Nap(SleepListViewModel vm, int hour) =>
            vm.SleepListItems.OfType<SleepItemViewModel>().FirstOrDefault(x => x.StartTime.Hour == hour && !x.IsNight);

        private static void OpenRowMenu(SleepListViewModel vm, int hour, string choice)
        {
            var row = Nap(vm, hour);
            Execute(row.TapCommand, row);
            TapSheet(choice);
        }

        private static TagSelectionDialogViewModel OpenTags(SleepListViewModel vm)
        {
            // Tags are always set on the 9:00 nap.
            OpenRowMenu(vm, 9, LocalizedResources.Tags);
            return (TagSelectionDialogViewModel)Popup<TagSelectionDialog>().BindingContext;
        }
    }
}
