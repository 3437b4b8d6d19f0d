using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Gms.Ads;
using GallaNix.Areas.Billing.ViewModels;
using GallaNix.Areas.SleepStats.Controls;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepStats.Controls.Diagram;
using GallaNix.Areas.SleepStats.Controls.Table;
using GallaNix.Areas.SleepStats.Controls.SleepWakeRelation;
using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Areas.SleepStats.Controls.DiagramWithEvents;
using GallaNix.DAL.Models.Events;
using GallaNix.Areas.SleepStats.Controls.WeekReviewText;
using GallaNix.Areas.SleepStats.Controls.WeekReview;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Controls.Pickers;
using Acr.UserDialogs;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Areas.SleepStats.Views.Dialogs;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Dialogs.BottomSheets;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using Android.StandIn;
using Xamarin.CommunityToolkit.Effects;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.Areas.SleepStats.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Models;
using GallaNix.Resources;
using Plugin.InAppBilling;
using GallaNix.Areas.SleepStats.Controls.Chart;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfChart.XForms;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>
    /// Drives the Stats tab through the running app. Each test clears purchases, so the tab starts
    /// locked, and adds one selected child eight months old.
    /// </summary>
    public class SleepStatsTests
    {
        [Fact]
        public void LockedTabShowsTheTrialPanelAndAPurchaseOpensTheChosenViewAgainAfterRestart()
        {
            StartWithChild();
            var vm = OpenStats();
            Assert.True(vm.IsTrialActive);
            Assert.Empty(Views<BaseSleepStatsControl>());

            vm.ShowChangeModeMenuCommand.Execute(null);
            // WaitFor never fails, so a false condition just runs the app up to its 10000 limit.
            // That is time enough for a menu to appear if the locked tab opened one.
            WaitFor(() => false);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Unlock(vm);
            // Unlocking switches from the locked view 0 to the week review, view 1.
            Assert.Equal(1, vm.SelectedStatsType);
            Assert.IsType<WeekReviewRootControl>(Views<BaseSleepStatsControl>().Single(x => x.IsActive));

            ChooseView(vm, 5);
            Assert.True(vm.IsChartActive);
            Assert.IsType<ChartRootControl>(Views<BaseSleepStatsControl>().Single(x => x.IsActive));

            // OpenStats restarts the app, and the chart view chosen before is still active.
            vm = OpenStats();
            Assert.True(vm.IsChartActive);
            Assert.Equal(LocalizedResources.SleepStats_SegmentChart, vm.SelectedStatsName);
        }

        [Theory]
        [InlineData(RewardedScript.EarnThenDismiss, 1)]
        [InlineData(RewardedScript.DismissWithoutReward, 0)]
        [InlineData(RewardedScript.FailToLoad, 0)]
        public void RewardedAdUnlocksOnlyWhenEarned(RewardedScript script, int expectedView)
        {
            StartWithChild();
            var vm = OpenStats();
            // The script decides how the rewarded ad ends. Only an earned reward leaves view 0,
            // and the busy animation is hidden again after every outcome.
            AdsHost.Rewarded = script;

            vm.ShowAdvCommand.Execute(null);
            WaitFor(() => !vm.IsAnimationVisible);

            Assert.Equal(expectedView, vm.SelectedStatsType);
            Assert.False(vm.IsAnimationVisible);
        }

        [Fact]
        public void WeekReviewGivesOneValuePerDayAndTheMedianOfNonEmptyDays()
        {
            var today = DateTime.Today;
            StartWithChild();
            AddSleep(today.AddDays(-5).AddHours(10), 60);
            AddSleep(today.AddDays(-3).AddHours(10), 90);
            AddSleep(today.AddDays(-2).AddHours(10), 100);
            AddSleep(today.AddDays(-2).AddHours(14), 50);
            AddSleep(today.AddDays(-2).AddHours(20), 600, isNight: true);
            var vm = OpenStats(unlock: true);

            WaitFor(() => Views<WeekReviewRootControl>().Any(x => Rows(x) != null));
            var row = Rows(Views<WeekReviewRootControl>().Single()).Single(x => x.Header == LocalizedResources.DaySleep);
            var nights = Rows(Views<WeekReviewRootControl>().Single()).Single(x => x.Header == LocalizedResources.NightSleepCount);
            // The night beginning on day -2 counts as one night sleep on that day, index 4.
            Assert.Equal(1, ((StatisticIntValue)nights.ChartData[4]).Value);

            Assert.Equal(7, row.ChartData.Count);
            Assert.Equal(today.AddDays(-6), row.ChartData[0].Date);
            // Index i is today-6+i. Day -2 sums its two naps (100 + 50 = 150) and leaves the
            // 600-minute night out.
            Assert.Equal(new double[] { 0, 60, 0, 90, 150, 0, 0 }, row.ChartData.Select(Minutes));
            // The median takes only days with sleep: 60, 90 and 150 give 90, where all seven days
            // would give 0.
            Assert.Equal(90, Minutes(row.MedianValue));
        }

        [Fact]
        public void AChildPickedFromTheTitleGetsItsOwnFigures()
        {
            var today = DateTime.Today;
            StartWithChild();
            // The second child is added unselected and three months old. Its sleep is stored under
            // ChildId 2.
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Boris", Birthday = today.AddMonths(-3) });
            AddSleep(today.AddDays(-2).AddHours(10), 60);
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = 2, StartTime = today.AddDays(-2).AddHours(10), EndTime = today.AddDays(-2).AddHours(12) });
            var vm = OpenStats(unlock: true);
            WaitFor(() => Views<WeekReviewRootControl>().Any(x => Rows(x) != null));

            // The action sheet is answered with the second child's name.
            FormsHost.ActionSheetAnswers.Enqueue("Boris");
            vm.ShowChildrenDialogCommand.Execute(null);
            WaitFor(() => vm.SelectedChildName == "Boris" && Minutes(DaySleep().ChartData[4]) == 120);

            // WaitFor does not fail by itself, so the figure is asserted again: 120 minutes on day
            // -2.
            Assert.Equal(120, Minutes(DaySleep().ChartData[4]));
        }

        [Fact]
        public void WeekReviewColoursEachDaysBarByTheChildsNorm()
        {
            // Anna is 7-8 months old over the week: day sleep norm 3 h - 3 h 30 min.
            var today = DateTime.Today;
            StartWithChild();
            AddSleep(today.AddDays(-5).AddHours(10), 120);
            AddSleep(today.AddDays(-3).AddHours(10), 190);
            AddSleep(today.AddDays(-2).AddHours(10), 240);
            OpenStats(unlock: true);

            WaitFor(() => Views<WeekReviewRowControl>().Any());
            var row = Views<WeekReviewRowControl>().Single(x => x.Header == LocalizedResources.DaySleep);
            var model = row.FindByName<ColumnSeries>("primarySeries").ColorModel;

            Assert.Equal(ChartColorPalette.Custom, model.Palette);
            Assert.Equal(new[] { ColorsNew.NegativeBorderLight, ColorsNew.PositiveBorderLight, ColorsNew.NeutralBorderLight },
                new[] { 1, 3, 4 }.Select(i => model.CustomBrushes[i]));
            // Day -5 has 120 min, below 180; day -3 has 190, within the norm; day -2 has 240,
            // above 210. Above the norm is drawn with the neutral brush, not the positive one.
            Assert.Equal(new[] { IndicatorColorType.LessNorm, IndicatorColorType.Norm, IndicatorColorType.GreatNorm },
                new[] { 1, 3, 4 }.Select(i => row.Data[i].ColorType));
        }

        [Fact]
        public void WeekReviewTextShowsTheSevenDaysEndingOnTheChosenDateWithTheirValuesAndMedian()
        {
            var today = DateTime.Today;
            StartWithChild();
            AddSleep(today.AddDays(-10).AddHours(10), 30);
            AddSleep(today.AddDays(-9).AddHours(10), 20);
            AddSleep(today.AddDays(-8).AddHours(10), 40);
            AddSleep(today.AddDays(-6).AddHours(10), 45);
            AddSleep(today.AddDays(-2).AddHours(10), 50);
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 6);
            var text = Views<WeekReviewTextRoot>().Single();
            UserDialogs.Instance.DatePromptAnswers.Enqueue(new DatePromptResult(true, today.AddDays(-3)));
            All(text).OfType<DatePickerControl>().Single().OpenPickerCommand.Execute(null);
            // Choosing today-3 puts that date in the last header.
            WaitFor(() => text.FindByName<DiagramDateHeaderControl>("ctrlHeader7").Date == today.AddDays(-3));

            Assert.Equal(Enumerable.Range(1, 7).Select(i => today.AddDays(i - 10)),
                Enumerable.Range(1, 7).Select(i => text.FindByName<DiagramDateHeaderControl>("ctrlHeader" + i).Date));
            var rows = (IList<StatsShortReviewRow>)text.FindByName<CollectionView>("collection").ItemsSource;
            Assert.Contains(rows, x => x.Header == LocalizedResources.NightSleepCount);
            // The row template is instantiated and bound to the day sleep row so its cell texts
            // can be read.
            var row = (TableRowControl)text.FindByName<CollectionView>("collection").ItemTemplate.CreateContent();
            row.BindingContext = rows.Single(x => x.Header == LocalizedResources.DaySleep);
            // The week runs today-9 to today-3: 20, 40, nothing, 45, then three empty days shown
            // as "-". The sleeps on days -10 and -2 fall outside it.
            Assert.Equal(new[] { 20, 40, 0, 45, 0, 0, 0 }.Select(x => x == 0 ? "-" : $"{x} {StringHelper.GetMinutesDurationNominative(x)}"),
                Enumerable.Range(0, 7).Select(i => Text(row.FindByName<TableRowCellControl>("ctrl" + i))));
            // The median over the non-empty days 20, 40 and 45 is 40.
            Assert.Equal("40 " + StringHelper.GetMinutesDurationNominative(40), Text(row.FindByName<StatisticValueView>("ctrlMedian")));
        }

        [Fact]
        public void DiagramSplitsANightSleepAtMidnightAndATapShowsItsDetailsAndTheHeaderJumpsToTheList()
        {
            var night = DateTime.Today.AddDays(-3).AddHours(22.5);
            StartWithChild();
            var sleep = AddSleep(night, 460, isNight: true);
            sleep.Place = 2;
            sleep.Comment = "calm";
            // The same object is stored again with its place and comment, then tagged.
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);
            FastContainer.Resolve<ISleepRelationsRepository>().Add(new SleepToSleepTagRelationDb { SleepId = sleep.Id, TagId = 1 });
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 2);
            var diagram = Views<DiagramRootControl>().Single();
            WaitFor(() => Bars(diagram, 4, 22).Any());

            // One hour is drawn 60 high: a bar's top and height are minutes.
            Assert.Equal(night.Date, diagram.FindByName<DiagramDateHeaderControl>("ctrlHeader4").Date);
            // The sleep runs 22:30 to 06:10 next day. Its bar starts 30 down in hour 22, fills
            // hours 23 and 0, and ends 10 into hour 6 of the next column.
            Assert.Equal(new[] { (30d, 30d, DiagramSegmentType.NightSleep) }, Bars(diagram, 4, 22));
            Assert.Equal(new[] { (0d, 60d, DiagramSegmentType.NightSleep) }, Bars(diagram, 4, 23));
            Assert.Equal(new[] { (0d, 60d, DiagramSegmentType.NightSleep) }, Bars(diagram, 5, 0));
            Assert.Equal(new[] { (0d, 10d, DiagramSegmentType.NightSleep) }, Bars(diagram, 5, 6));
            Assert.Empty(Bars(diagram, 5, 7));
            Assert.Empty(Bars(diagram, 4, 21));

            var bar = Hour(diagram, 5, 3).Children.OfType<DiagramSegmentControl>().Single();
            TouchEffect.GetCommand(bar).Execute(null);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Any());
            var dialog = Assert.IsType<SleepDiagramSleepInfoDialog>(PopupNavigation.Instance.PopupStack.Single());
            Assert.Equal(LocalizedResources.NightSleep, dialog.FindByName<BottomSheetHeaderView>("ctrlHeader").Title);
            // The dialog shows the whole sleep, not the hour that was tapped.
            Assert.Equal("22:30 - 06:10", dialog.FindByName<Label>("lblInterval").Text);
            Assert.Equal($"({StringHelper.GetDurationString(TimeSpan.FromMinutes(460))})", dialog.FindByName<Label>("lblDuration").Text);
            Assert.Equal(FastContainer.Resolve<ISleepPlacesFacade>().GetAll().Single(x => x.Id == 2).Header, dialog.FindByName<SleepPlaceControl>("sleepPlaceControl").Header);
            Assert.Equal(1, dialog.FindByName<TagBlockControl>("tagsControl").Tags.Single().Id);
            Assert.Equal("calm", dialog.FindByName<CommentBlockView>("commentControl").Text);

            var closed = PopupNavigation.Instance.PopAllAsync();
            WaitFor(() => closed.IsCompleted);
            // Tapping a day header asks first. The queued true confirms, and the sleep list opens
            // on that day.
            FormsHost.AlertAnswers.Enqueue(true);
            var header = diagram.FindByName<DiagramDateHeaderControl>("ctrlHeader5");
            TouchEffect.GetCommand(header).Execute(TouchEffect.GetCommandParameter(header));
            WaitFor(() => AppHost.CurrentPage.BindingContext is SleepListViewModel);
            var list = (SleepListViewModel)AppHost.CurrentPage.BindingContext;
            WaitFor(() => list.CurrentDate == night.Date.AddDays(1));
            Assert.Equal(night.Date.AddDays(1), list.CurrentDate);
        }

        [Fact]
        public void DiagramTapOnAWakeShowsItsInterval()
        {
            var day = DateTime.Today.AddDays(-3);
            StartWithChild();
            AddSleep(day.AddHours(10), 60);
            AddSleep(day.AddHours(13.5), 60);
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 2);
            var diagram = Views<DiagramRootControl>().Single();
            WaitFor(() => Bars(diagram, 4, 12).Any());

            // The child is awake between the nap ending at 11:00 and the one starting at 13:30, so
            // hour 12 of column 4 is wake from top to bottom.
            Assert.Equal(new[] { (0d, 60d, DiagramSegmentType.Wake) }, Bars(diagram, 4, 12));
            TouchEffect.GetCommand(Hour(diagram, 4, 12).Children.OfType<DiagramSegmentControl>().Single()).Execute(null);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Any());
            var dialog = Assert.IsType<SleepDiagramWakeInfoDialog>(PopupNavigation.Instance.PopupStack.Single());
            // The dialog gives the whole 150-minute wake, not just its hour.
            Assert.Equal("11:00 - 13:30", dialog.FindByName<Label>("lblInterval").Text);
            Assert.Equal($"({StringHelper.GetDurationString(TimeSpan.FromMinutes(150))})", dialog.FindByName<Label>("lblDuration").Text);
        }

        [Fact]
        public void WeekReviewTextPickedWhileTheFirstLoadWaitsShowsWholeWeeks()
        {
            var today = DateTime.Today;
            StartWithChild();
            var vm = OpenStats(unlock: true);
            // The file must be the app's own database for the exclusive lock to hold its loads
            // back.
            using (var db = new SQLite.SQLiteConnection(System.IO.Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "gallanix.db3")))
            {
                // Another connection holds the database, so the first week's loads wait while a date is picked.
                db.Execute("BEGIN EXCLUSIVE");
                ChooseView(vm, 6);
                UserDialogs.Instance.DatePromptAnswers.Enqueue(new DatePromptResult(true, today.AddDays(-3)));
                All(Views<WeekReviewTextRoot>().Single()).OfType<DatePickerControl>().Single().OpenPickerCommand.Execute(null);
                db.Execute("COMMIT");
            }

            // Each load keeps the week it began with (whichever ends last is shown); none is cut short.
            var text = Views<WeekReviewTextRoot>().Single();
            WaitFor(() => !text.FindByName<LoadingControl>("ctrlLoading").IsRunning);
            var first = text.FindByName<DiagramDateHeaderControl>("ctrlHeader1").Date;
            // This is either the default week ending today or the week ending on the picked day.
            Assert.Contains(first, new[] { today.AddDays(-6), today.AddDays(-9) });
            Assert.Equal(Enumerable.Range(1, 7).Select(i => first.AddDays(i - 1)),
                Enumerable.Range(1, 7).Select(i => text.FindByName<DiagramDateHeaderControl>("ctrlHeader" + i).Date));
        }

        [Fact]
        public void DiagramWithEventsDrawsEachFeedingAsADotAtItsTimeOnItsDay()
        {
            var night = DateTime.Today.AddDays(-3).AddHours(22.5);
            StartWithChild();
            var sleep = AddSleep(night, 460, isNight: true);
            FastContainer.Resolve<IEventsRepository>().AddOrUpdate(new SleepFoodDb { ChildId = 1, SleepId = sleep.Id, StartDate = night.Date.AddDays(1).AddHours(2.25), Type = 1 });
            FastContainer.Resolve<IEventsRepository>().AddOrUpdate(new SleepFoodDb { ChildId = 1, SleepId = sleep.Id, StartDate = night.AddMinutes(60), Type = 1 });
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 3);
            var diagram = Views<DiagramWithEventsRootControl>().Single();
            WaitFor(() => Days(diagram).Length == 7);

            // A day is laid out 1440 high, a minute to a point; a dot is 8 across (a fifth of the width).
            Assert.Equal(night.Date, diagram.FindByName<DiagramDateHeaderControl>("ctrlHeader4").Date);
            // The night on day -3 is drawn from 1350 (22:30) to midnight, 90 high. The 23:30
            // feeding sits at 1410 less half a dot, and x 16 centres the 8-wide dot in 40.
            Assert.Equal(new[] { (1350d, 90d) }, Bounds<DiagramSegmentControl>(Days(diagram)[3]).Select(x => (x.Y, Math.Round(x.Height))));
            Assert.Equal(new[] { new Rectangle(16, 1410 - 4, 8, 8) }, Bounds<Frame>(Days(diagram)[3]));
            // On the next day the same night runs 0 to 370 (06:10), and the 02:15 feeding sits at
            // 135.
            Assert.Equal(new[] { (0d, 370d) }, Bounds<DiagramSegmentControl>(Days(diagram)[4]).Select(x => (x.Y, x.Height)));
            Assert.Equal(new[] { new Rectangle(16, 135 - 4, 8, 8) }, Bounds<Frame>(Days(diagram)[4]));
        }

        private static DiagramWithEventsDayControl[] Days(DiagramWithEventsRootControl diagram)
        {
            var days = diagram.FindByName<Grid>("grdContent").Children.OfType<Frame>().Select(x => (DiagramWithEventsDayControl)x.Content).ToArray();
            foreach (var day in days)
            {
                // Bounds are read after a layout. At 1440 high, one point is one minute.
                day.Layout(new Rectangle(0, 0, 40, 1440));
            }

            return days;
        }

        private static Rectangle[] Bounds<T>(DiagramWithEventsDayControl day)
        {
            // T has no constraint, so the cast to View goes through object.
            return day.Children.OfType<T>().Select(x => AbsoluteLayout.GetLayoutBounds((View)(object)x)).ToArray();
        }

        [Fact]
        public void MonthDiagramHasARowPerDayNewestFirstAndDropsEmptyDaysOnceTheSettingIsOn()
        {
            var today = DateTime.Today;
            StartWithChild();
            AddSleep(today.AddDays(-6).AddHours(21), 540, isNight: true);
            AddSleep(today.AddDays(-5).AddHours(10), 90);
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 4);
            var month = Views<SleepWakeRelationRoot>().Single();
            WaitFor(() => Days(month).Length == 31);

            var days = Days(month);
            // Newest first: row i is today minus i days.
            Assert.Equal(Enumerable.Range(0, 31).Select(i => today.AddDays(-i)), days.Select(x => x.Data.Date));
            // Each row shows its date and its sleep as hh:mm: 90 min on day -5, the 540-minute
            // night on day -6, nothing on day -7.
            Assert.Equal(new[] { $"{today.AddDays(-5):dd.MM} 01:30", $"{today.AddDays(-6):dd.MM} 09:00", $"{today.AddDays(-7):dd.MM} 00:00" }, days.Skip(5).Take(3).Select(Text));

            // The bar's parts (night sleep, day sleep, wake) are as wide as their minutes.
            Assert.Equal(new[] { 0d, 90, 240 }, days[5].Children.OfType<Grid>().Single().ColumnDefinitions.Select(x => x.Width.Value));
            ((ToolbarItem)((Page)AppHost.CurrentPage).ToolbarItems.Last()).Command.Execute(null);
            WaitFor(() => AppHost.CurrentPage.BindingContext is RatioDiagramSettingsViewModel);
            ((RatioDiagramSettingsViewModel)AppHost.CurrentPage.BindingContext).RemoveEmptyDays = true;
            var back = Shell.Current.GoToAsync("..");
            // RemoveEmptyDays applies once back on the diagram, leaving only the two days with
            // sleep.
            WaitFor(() => back.IsCompleted && Days(month).Length < 31);

            Assert.Equal(new[] { today.AddDays(-5), today.AddDays(-6) }, Days(month).Select(x => x.Data.Date));
        }

        private static SleepWakeRelationDay[] Days(SleepWakeRelationRoot month)
        {
            return All(month).OfType<SleepWakeRelationDay>().ToArray();
        }

        /// <summary>The hour's cell, laid out 60 high as the renderer would.</summary>
        private static DiagramHourControl Hour(DiagramRootControl diagram, int column, int hour)
        {
            var cell = diagram.FindByName<Grid>("grdContent").Children.OfType<DiagramHourControl>()
                .SingleOrDefault(x => x.Hour == hour && Grid.GetColumn(x) == column);
            // At 60 high, a bar's top and height are its minutes. A missing cell stays null and
            // gives no bars.
            cell?.Layout(new Rectangle(0, 0, 40, 60));
            return cell;
        }

        private static (double Top, double Height, DiagramSegmentType Type)[] Bars(DiagramRootControl diagram, int column, int hour)
        {
            return (Hour(diagram, column, hour)?.Children.OfType<DiagramSegmentControl>() ?? Enumerable.Empty<DiagramSegmentControl>())
                .Select(x => (AbsoluteLayout.GetLayoutBounds(x).Y, AbsoluteLayout.GetLayoutBounds(x).Height, x.SegmentType)).ToArray();
        }

        [Fact]
        public void ChartPlotsOnePointPerDayAgainstTheSevenDaysBeforeAndScalesToBoth()
        {
            var today = DateTime.Today;
            StartWithChild();
            AddSleep(today.AddDays(-6).AddHours(10), 100);
            AddSleep(today.AddDays(-10).AddHours(9), 500);
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 5);
            var chart = All(Views<ChartRootControl>().Single()).OfType<SfChart>().Single();
            WaitFor(() => chart.Series[0].ItemsSource?.Cast<object>().Any() == true);
            var points = chart.Series.First(x => x.YBindingPath == "TotalSleepMinutes").ItemsSource.Cast<ChartRootControl.ChartDataItem>().ToArray();

            Assert.Equal(Enumerable.Range(0, 7).Select(i => today.AddDays(i - 6)), points.Select(x => x.Date));
            // Days without sleep are null, not zero, so no point is drawn for them.
            Assert.Equal(new int?[] { 100, null, null, null, null, null, null }, points.Select(x => x.TotalSleepMinutes));
            // The previous period is the seven days before, today-13 to today-7. Day -10 lines up
            // with day -3, index 3.
            Assert.Equal(new int?[] { null, null, null, 500, null, null, null }, points.Select(x => x.TotalSleepMinutesPrev));
            // The axis scales to take in the previous period's 500, not just the current 100.
            Assert.Equal(560d, ((NumericalAxis)chart.SecondaryAxis).Maximum);
        }

        [Fact]
        public void ChartCardsShowTheMediansOfBothPeriodsAndATapTogglesAndKeepsItsSeries()
        {
            var today = DateTime.Today;
            StartWithChild();
            AddSleep(today.AddDays(-6).AddHours(10), 100);
            AddSleep(today.AddDays(-4).AddHours(10), 60);
            AddSleep(today.AddDays(-4).AddHours(14), 20);
            AddSleep(today.AddDays(-3).AddHours(21), 540, isNight: true);
            AddSleep(today.AddDays(-2).AddHours(10), 30);
            AddSleep(today.AddDays(-10).AddHours(9), 500);
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 5);
            var cards = Views<ChartMedianCardView>().ToArray();
            WaitFor(() => cards[0].Value is StatisticTimeSpanValue x && x.Value > TimeSpan.Zero);

            // Cards run total, night, day and wake for the current week, then the same for the
            // week before. Current totals 100, 80, 540 and 30 give 90; night gives 540; naps 100,
            // 80 and 30 give 80. Wakes of 180 on day -4 and 240 on day -2 give 210. The week
            // before holds only 500 min of day sleep.
            Assert.Equal(new[] { 90, 540, 80, 210, 500, 0, 500, 0 }.Select(x => StatisticValueView.GetText(new StatisticTimeSpanValue(TimeSpan.FromMinutes(x), default))),
                cards.Select(x => All(x).OfType<StatisticValueView>().Single().Text));
            Assert.Equal($"{LocalizedResources.SleepStats_Table_Median} ({StringHelper.GetDatePeriodHeader(today.AddDays(-13), today.AddDays(-7))})", Views<SettingsLabel>().Last().Text);

            TouchEffect.GetCommand(cards[1]).Execute(null);
            TouchEffect.GetCommand(cards[4]).Execute(null);
            Assert.Equal(Color.Transparent, cards[1].BorderColor);
            // The series pair each current line with its previous one. Current lines start shown
            // and previous ones hidden, so the two taps hide current night and show previous
            // total.
            Assert.Equal(new[] { true, true, false, false, true, false, true, false }, SeriesVisibility());

            // The toggles survive a restart.
            vm = OpenStats();
            Assert.True(vm.IsChartActive);
            Assert.Equal(new[] { true, true, false, false, true, false, true, false }, SeriesVisibility());
            Assert.Equal(Color.Transparent, Views<ChartMedianCardView>().ElementAt(1).BorderColor);
        }

        [Fact]
        public void ChartRangeChosenWithTheStartPickerIsLimitedToThirtyDaysBackAndKeptAfterRestart()
        {
            var today = DateTime.Today;
            StartWithChild();
            var vm = OpenStats(unlock: true);
            ChooseView(vm, 5);
            var picker = All(Views<ChartRootControl>().Single()).OfType<DatePickerControl>().First();
            UserDialogs.Instance.DatePromptAnswers.Enqueue(new DatePromptResult(true, today.AddDays(-13)));
            picker.OpenPickerCommand.Execute(null);
            WaitFor(() => Points().Length == 14);

            // The earliest start offered is thirty days back. Today-13 gives 14 points up to
            // today.
            Assert.Equal(today.AddDays(-30), UserDialogs.Instance.DatePromptsShown.Last().MinimumDate);
            Assert.Equal(today.AddDays(-13), Points()[0].Date);
            OpenStats();
            WaitFor(() => Points().Length == 14);
            Assert.Equal(today.AddDays(-13), Points()[0].Date);
        }

        private static ChartRootControl.ChartDataItem[] Points()
        {
            return Views<ChartRootControl>().Single().ChartData.ToArray();
        }

        /// <summary>The chart's lines: total, its previous period, night, its previous, day, ..., wake.</summary>
        private static bool[] SeriesVisibility()
        {
            return All(Views<ChartRootControl>().Single()).OfType<SfChart>().Single().Series.Select(x => x.IsVisible).ToArray();
        }

        private static string Text(View view)
        {
            // Labels without plain text give their FormattedText, and empty texts are skipped.
            return string.Join(" ", All(view).OfType<Label>().Select(x => x.Text ?? x.FormattedText?.ToString()).Where(x => !string.IsNullOrEmpty(x)));
        }

        private static double Minutes(StatisticValueBase value)
        {
            // Any value that is not a time span counts as 0.
            return value is StatisticTimeSpanValue time ? time.Value.TotalMinutes : 0;
        }

        private static StatsShortReviewRow DaySleep()
        {
            return Rows(Views<WeekReviewRootControl>().Single()).Single(x => x.Header == LocalizedResources.DaySleep);
        }

        private static IList<StatsShortReviewRow> Rows(WeekReviewRootControl control)
        {
            // Null until the first load binds the rows, which the waits rely on.
            return (IList<StatsShortReviewRow>)BindableLayout.GetItemsSource(control.FindByName<StackLayout>("collection"));
        }

        private static SleepItemDb AddSleep(DateTime start, int minutes, bool isNight = false)
        {
            // ChildId 1 is the child added by StartWithChild.
            var sleep = new SleepItemDb { ChildId = 1, StartTime = start, EndTime = start.AddMinutes(minutes), IsNight = isNight };
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);
            return sleep;
        }

        private static void StartWithChild()
        {
            BillingStandIn.Clear();
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb
            {
                Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-8)
            });
        }

        /// <summary>Restarts the app on its data and opens the Stats tab.</summary>
        private static SleepStatsViewModel OpenStats(bool unlock = false)
        {
            // The restart makes the app read the data stored since the last start.
            AppHost.Restart();
            var shown = Shell.Current.GoToAsync("//table");
            WaitFor(() => shown.IsCompleted && AppHost.CurrentPage.BindingContext is SleepStatsViewModel { IsInitCompleted: true });
            var vm = (SleepStatsViewModel)AppHost.CurrentPage.BindingContext;
            if (unlock)
            {
                Unlock(vm);
            }

            return vm;
        }

        /// <summary>The user's own purchase, found by the Billing page's restore.</summary>
        private static void Unlock(SleepStatsViewModel vm)
        {
            // The purchase is added to billing, and the Billing page's restore then finds it.
            BillingStandIn.AddPurchase("babysleeptracker_fullversion", ItemType.InAppPurchase);
            vm.BuyCommand.Execute(null);
            WaitFor(() => AppHost.CurrentPage.BindingContext is BillingViewModel);
            ((BillingViewModel)AppHost.CurrentPage.BindingContext).RestoreCommand.Execute(null);
            WaitFor(() => App.IsFullVersion);
            var back = Shell.Current.GoToAsync("..");
            WaitFor(() => back.IsCompleted);
            // The tab leaves view 0 only once it sees the full version.
            WaitFor(() => vm.SelectedStatsType != 0);
        }

        private static void ChooseView(SleepStatsViewModel vm, int view)
        {
            vm.ShowChangeModeMenuCommand.Execute(null);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count > 0);
            var item = All(PopupNavigation.Instance.PopupStack.Last()).Select(x => x.BindingContext)
                .OfType<BottomSheetItem>().First(x => (int)x.CommandParameter == view);
            item.Command.Execute(item.CommandParameter);
            WaitFor(() => vm.SelectedStatsType == view && !PopupNavigation.Instance.PopupStack.Any());
        }

        /// <summary>Runs the app's main thread until the condition holds.</summary>
        private static void WaitFor(Func<bool> condition)
        {
            // The result is ignored, so callers assert what they waited for.
            AppHost.Until(condition, 10000);
            AppHost.Settle(10);
        }

        private static IEnumerable<T> Views<T>()
        {
            return All(AppHost.CurrentPage).OfType<T>();
        }

        /// <summary>
        /// The element itself comes first, so a search by type can also match the page or view it
        /// starts from.
        /// </summary>
        private static IEnumerable<Element> All(Element e) => new[] { e }.Concat(AppHost.Descendants(e));
    }
}
