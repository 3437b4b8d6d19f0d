using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Ads;
using Android.StandIn;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.Billing.ViewModels;
using GallaNix.Areas.SleepStats.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Repositories;
using GallaNix.Droid.Renderers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using Plugin.InAppBilling;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XamarinForms.Core.Controls;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>Purchases, the rewarded ad and banners.</summary>
    public class PurchaseAndAdsTests
    {
        [Fact]
        public void BillingPageListsTheProductsAndARestoredPurchaseMakesTheAppFull()
        {
            StartWithChild();
            // The banner is taken before the purchase so that the same instance can be checked for
            // hiding afterwards.
            var banner = FindBanner(AppHost.CurrentPage);
            var billing = Open(Routes.BillingPage) as BillingViewModel;

            Assert.Equal(BillingNames.SleepTrackerFullVersionNew, Assert.Single(billing.Purchases).ProductId);
            Assert.Equal(BillingNames.SubscriptionMonth1, Assert.Single(billing.Subscriptions).ProductId);
            Assert.Equal(BillingViewModel.StateEnum.Default, billing.CurrentState);

            BillingStandIn.AddPurchase(BillingNames.SleepTrackerFullVersionNew, ItemType.InAppPurchase);
            billing.RestoreCommand.Execute(null);
            Eventually(() => billing.CurrentState == BillingViewModel.StateEnum.LifetimeLicense);

            Assert.Equal(0, FastContainer.Resolve<IBillingRepository>().GetByProductId(BillingNames.SleepTrackerFullVersionNew).PurchaseState);
            Assert.True(App.IsFullVersion);
            Assert.Equal(BillingViewModel.StateEnum.LifetimeLicense, billing.CurrentState);
            Assert.False(banner.IsVisible);
            // With the full version, the statistics tab no longer shows the trial lock.
            Assert.False(((SleepStatsViewModel)Open("//table")).IsTrialActive);
        }

        [Fact]
        public void APurchaseTheStoreDoesNotCompleteChangesNothing()
        {
            StartWithChild();
            var billing = Open(Routes.BillingPage) as BillingViewModel;

            // The confirmation alert is answered before the tap because the answer must be queued
            // before the prompt appears.
            FormsHost.AlertAnswers.Enqueue(true);
            billing.Purchases[0].TapCommand.Execute(billing.Purchases[0]);
            // The animation ends when the purchase attempt ends, whatever its outcome.
            Eventually(() => !billing.IsAnimationVisible);

            // The store was cleared and never completes this purchase, so no billing row is
            // written.
            Assert.False(FastContainer.Resolve<IBillingRepository>().HasAny());
            Assert.False(App.IsFullVersion);
            Assert.Equal(BillingViewModel.StateEnum.Default, billing.CurrentState);
        }

        [Fact]
        public void AMonthSubscriptionOpensTheStatisticsAndKeepsBuyOffered()
        {
            StartWithChild();
            BillingStandIn.AddPurchase(BillingNames.SubscriptionMonth1, ItemType.Subscription);
            var billing = Open(Routes.BillingPage) as BillingViewModel;
            billing.RestoreCommand.Execute(null);
            Eventually(() => billing.Subscriptions.Any(s => s.IsActive));

            // A subscription turns off the rewarded ads and unlocks the statistics.
            Assert.True(App.IsRewardedAdsDisabled);
            Assert.False(((SleepStatsViewModel)Open("//table")).IsTrialActive);
            var misc = (MiscViewModel)Open("//profiles");
            // A subscription is not the lifetime licence, so the billing entry stays visible.
            Eventually(() => misc.IsBillingVisible);
        }

        [Theory]
        [InlineData(2, false)]
        [InlineData(1, true)]
        public void TheDailyCheckAtStartDropsAPurchaseTheStoreNoLongerHas(int daysSinceCheck, bool stillFull)
        {
            StartWithChild();
            BillingStandIn.AddPurchase(BillingNames.SleepTrackerFullVersionNew, ItemType.InAppPurchase);
            AppHost.Wait(FastContainer.Resolve<IBillingFacade>().RestoreAsync());
            // The store no longer has the purchase, but the repository still holds it.
            BillingStandIn.Clear();
            // With the last check two days back, the start-up check runs, finds the store empty
            // and drops the purchase. With one day back, the check is skipped and the app stays
            // full.
            InAppSettings.LastInAppCheckDate = DateTime.Today.AddDays(-daysSinceCheck);

            AppHost.Restart();

            Eventually(() => App.IsFullVersion == stillFull && FastContainer.Resolve<IBillingRepository>().HasAny() == stillFull);
        }

        [Fact]
        public void APendingPurchaseUnlocksOnlyOnceTheCheckFindsItPaid()
        {
            StartWithChild();
            BillingStandIn.AddPurchase(BillingNames.SleepTrackerFullVersionNew, ItemType.InAppPurchase, PurchaseState.Pending);
            var facade = FastContainer.Resolve<IBillingFacade>();
            AppHost.Wait(facade.RestoreAsync());
            // A pending purchase is stored but does not unlock anything.
            Assert.False(App.IsFullVersion);

            BillingStandIn.Clear();
            BillingStandIn.AddPurchase(BillingNames.SleepTrackerFullVersionNew, ItemType.InAppPurchase);
            // Once the store reports the same product as paid, the check unlocks the app.
            AppHost.Wait(facade.CheckPurchasesAsync());

            Assert.True(App.IsFullVersion);
        }

        [Fact]
        public void AnEarnedRewardUnlocksTheStatisticsForAnHour()
        {
            StartWithChild();
            var stats = (SleepStatsViewModel)Open("//table");
            // With no purchase and no reward, the statistics are locked.
            Assert.True(stats.IsTrialActive);

            AdsHost.Rewarded = RewardedScript.EarnThenDismiss;
            stats.ShowAdvCommand.Execute(null);
            AppHost.Settle();

            Assert.Contains(AdMobKeys.RewardedKey, AdsHost.RewardedLoads);
            // The reward is stamped with the current time, and the unlock hour counts from that
            // stamp.
            Assert.InRange(DateTime.Now - AppSettings.LastAdvDate, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            Assert.False(stats.IsTrialActive);
            // A reward unlocks the statistics only. It is not a purchase.
            Assert.False(App.IsFullVersion);

            AppHost.Restart();
            Assert.True(App.IsRewardedAdsDisabled);
            // The reward outlives the restart, and banners still show because nothing was bought.
            Assert.True(FindBanner(AppHost.CurrentPage).IsVisible);
        }

        [Theory]
        [InlineData(RewardedScript.FailToLoad)]
        [InlineData(RewardedScript.LoadNull)]
        [InlineData(RewardedScript.FailToShow)]
        [InlineData(RewardedScript.DismissWithoutReward)]
        public void AnAdWithoutARewardUnlocksNothing(RewardedScript script)
        {
            StartWithChild();
            var stats = (SleepStatsViewModel)Open("//table");

            AdsHost.Rewarded = script;
            stats.ShowAdvCommand.Execute(null);
            AppHost.Settle();

            // LastAdvDate is stamped only when a reward is earned, so it stays at MinValue when
            // the ad fails or is dismissed.
            Assert.Equal(DateTime.MinValue, AppSettings.LastAdvDate);
            Assert.False(App.IsRewardedAdsDisabled);
            Assert.True(stats.IsTrialActive);
            // The loading animation is hidden on every failure path as well.
            Assert.False(stats.IsAnimationVisible);
        }

        [Theory]
        [InlineData(30, true)]
        [InlineData(61, false)]
        public void ARewardCountsForOneHourAfterARestart(int minutesAgo, bool unlocked)
        {
            StartWithChild();
            AppSettings.LastAdvDate = DateTime.Now.AddMinutes(-minutesAgo);

            AppHost.Restart();

            Assert.Equal(unlocked, App.IsRewardedAdsDisabled);
            Assert.Equal(!unlocked, ((SleepStatsViewModel)Open("//table")).IsTrialActive);
        }

        [Fact]
        public void BannersFollowTheConnectionAndHideWhenAPurchaseArrives()
        {
            StartWithChild();
            var banner = FindBanner(AppHost.CurrentPage);
            Assert.True(banner.IsVisible);

            EssentialsHost.NetworkAccess = NetworkAccess.None;
            // Visibility follows the network access at once, with no settle needed.
            Assert.False(banner.IsVisible);
            EssentialsHost.NetworkAccess = NetworkAccess.Internet;
            Assert.True(banner.IsVisible);
            Open(Routes.SleepEditorPage);
            // The trip to the editor and back checks that the banner still reacts after its page
            // has been left.
            Open("..");

            BillingStandIn.AddPurchase(BillingNames.SleepTrackerFullVersionNew, ItemType.InAppPurchase);
            AppHost.Wait(FastContainer.Resolve<IBillingFacade>().RestoreAsync());
            // The purchase hides the banner that already exists, without a restart.
            Assert.False(banner.IsVisible);

            AppHost.Restart();
            // After a restart with the full version, no banner is created at all.
            Assert.Null(FindBanner(AppHost.CurrentPage));
        }

        [Theory]
        [InlineData(false, 50)]
        [InlineData(true, 0)]
        public void TheRendererLoadsTheBannerAndTakesItsHeight(bool loadThrows, double height)
        {
            StartWithChild();
            var banner = FindBanner(AppHost.CurrentPage);
            AdsHost.BannerLoadThrows = loadThrows;

            var rendererType = Registrar.Registered.GetHandlerType(typeof(AdvBanner));
            Assert.Equal(typeof(AdvBannerRenderer), rendererType);
            // The renderer is built with the activity, the way the platform builds it.
            var renderer = (AdvBannerRenderer)Activator.CreateInstance(rendererType, AndroidHost.CurrentActivity);
            renderer.SetElement(banner);

            // The banner key is loaded exactly once, and no load is recorded when loading throws.
            Assert.Equal(loadThrows ? 0 : 1, AdsHost.BannerLoads.Count(id => id == AdMobKeys.BannerKey));
            Assert.Equal(height, banner.HeightRequest);
        }

        private static void StartWithChild()
        {
            // The store is cleared before the start so that a purchase left by an earlier test
            // cannot reach this start-up's check.
            BillingStandIn.Clear();
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true });
            AppHost.Restart();
            // Settle lets the start-up work triggered by the restart finish before the test looks
            // at the app.
            AppHost.Settle();
        }

        private static object Open(string route)
        {
            AppHost.Wait(Shell.Current.GoToAsync(route));
            AppHost.Settle();
            return AppHost.CurrentPage.BindingContext;
        }

        /// <summary>Waits (up to 5 s) for the app's fire-and-forget work to reach a state, then asserts it.</summary>
        private static void Eventually(Func<bool> condition)
        {
            // 50 tries of 100 ms each give the 5 s limit.
            for (var i = 0; i < 50 && !condition(); i++)
                AppHost.Settle(100);

            // The condition is evaluated once more so that a timeout fails with the final state.
            Assert.True(condition());
        }

        private static AdvBanner FindBanner(Element element)
        {
            // This is a depth-first search in logical-child order, returning the first banner
            // found or null when there is none.
            return element as AdvBanner ?? element.LogicalChildren.Select(FindBanner).FirstOrDefault(b => b != null);
        }
    }
}
