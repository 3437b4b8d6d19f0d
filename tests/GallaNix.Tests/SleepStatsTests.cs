using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Ads;
using GallaNix.Areas.Billing.ViewModels;
using GallaNix.Areas.SleepStats.Controls;
using GallaNix.Areas.SleepStats.Controls.Table;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.Areas.SleepStats.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Models;
using GallaNix.Resources;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using Xunit;

namespace GallaNix.Tests
{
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
            AppHost.Settle();
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Unlock(vm);
            Assert.Equal(1, vm.SelectedStatsType);
            Assert.IsType<WeekReviewRootControl>(Views<BaseSleepStatsControl>().Single(x => x.IsActive));

            ChooseView(vm, 5);
            Assert.True(vm.IsChartActive);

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
            AdsHost.Rewarded = script;

            vm.ShowAdvCommand.Execute(null);
            AppHost.Settle();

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
            var vm = OpenStats(unlock: true);

            WaitFor(() => Views<WeekReviewRootControl>().Any(x => Rows(x) != null));
            var row = Rows(Views<WeekReviewRootControl>().Single()).Single(x => x.Header == LocalizedResources.DaySleep);

            Assert.Equal(7, row.ChartData.Count);
            Assert.Equal(today.AddDays(-6), row.ChartData[0].Date);
            Assert.Equal(new double[] { 0, 60, 0, 90, 150, 0, 0 }, row.ChartData.Select(Minutes));
            Assert.Equal(90, Minutes(row.MedianValue));
        }

        private static double Minutes(StatisticValueBase value)
        {
            return value is StatisticTimeSpanValue time ? time.Value.TotalMinutes : 0;
        }

        private static IList<StatsShortReviewRow> Rows(WeekReviewRootControl control)
        {
            return (IList<StatsShortReviewRow>)BindableLayout.GetItemsSource(control.FindByName<StackLayout>("collection"));
        }

        private static void AddSleep(DateTime start, int minutes, bool isNight = false)
        {
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb
            {
                ChildId = 1, StartTime = start, EndTime = start.AddMinutes(minutes), IsNight = isNight
            });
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
            AppHost.Restart();
            Shell.Current.GoToAsync("//table").Wait();
            AppHost.Settle();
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
            BillingStandIn.AddPurchase("babysleeptracker_fullversion", ItemType.InAppPurchase);
            vm.BuyCommand.Execute(null);
            WaitFor(() => AppHost.CurrentPage.BindingContext is BillingViewModel);
            ((BillingViewModel)AppHost.CurrentPage.BindingContext).RestoreCommand.Execute(null);
            WaitFor(() => App.IsFullVersion);
            Shell.Current.GoToAsync("..").Wait();
            WaitFor(() => vm.SelectedStatsType != 0);
        }

        private static void ChooseView(SleepStatsViewModel vm, int view)
        {
            vm.ShowChangeModeMenuCommand.Execute(null);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count > 0);
            var item = All(PopupNavigation.Instance.PopupStack.Last()).Select(x => x.BindingContext)
                .OfType<BottomSheetItem>().First(x => (int)x.CommandParameter == view);
            item.Command.Execute(item.CommandParameter);
            AppHost.Settle(500);
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                AppHost.Settle(50);
            }

            AppHost.Settle(50);
        }

        private static IEnumerable<T> Views<T>()
        {
            return All(AppHost.CurrentPage).OfType<T>();
        }

        private static IEnumerable<Element> All(Element e)
        {
            yield return e;
            foreach (var c in ((IElementController)e).LogicalChildren)
            {
                foreach (var d in All(c))
                {
                    yield return d;
                }
            }
        }
    }
}
