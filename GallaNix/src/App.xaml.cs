namespace GallaNix
{
    using GallaNix.Areas.Additional.Views;
    using GallaNix.Areas.Billing.Views;
    using GallaNix.Areas.Children.Views;
    using GallaNix.Areas.Notifications.Views;
    using GallaNix.Areas.SleepEditor.Views;
    using GallaNix.Areas.SleepList.Infrastructure.Services;
    using GallaNix.Areas.SleepNorms.Views;
    using GallaNix.Areas.SleepStats.Infrastructure;
    using GallaNix.Areas.Backup.Views;
    using GallaNix.Areas.Settings.Views;
    using GallaNix.Areas.TimeCalc.Views;
    using GallaNix.DAL;
    using GallaNix.DAL.Repositories;
    using GallaNix.Infrastructure.Helpers;
    using GallaNix.Infrastructure.Services;
    using GallaNix.Infrastructure.Settings;
    using GallaNix.Models.Enums;
    using GallaNix.Resources;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using Acr.UserDialogs;
    using Xamarin.Core;
    using Xamarin.Core.Infrastructure.Container;
    using Xamarin.Core.Interfaces;
    using Xamarin.Data.DAL;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using XamarinForms.Core.Helpers;
    using XamarinForms.Core.Infrastructure.Interfaces;

    public partial class App : Application
    {
        private static bool _isTimerEnabled;

        private static int _timerGeneration;

        public App()
        {
            // XAML resources load first. The container is then filled with repositories and
            // services before SetLanguage, UpdateApplicationStateAsync and GetFirstAppPage resolve
            // anything from it.
            this.InitializeComponent();

            RegisterRoutes();
            RegisterRepositories();
            RegisterServices();
            SetLanguage();

            // On a first launch the purchase state is not loaded, so IsFullVersion and
            // IsRewardedAdsDisabled stay false. When the system supports dark mode, the default
            // theme becomes Auto.
            if (VersionTracking.IsFirstLaunchEver)
            {
                if (DarkModeHelper.IsSystemSupportedDarkMode)
                {
                    AppSettings.CurrentTheme = ThemeEnum.Auto;
                }
            }
            else
            {
                UpdateApplicationStateAsync();
            }

            InitTheme();
            MainPage = NavigationRouteHelper.GetFirstAppPage();
        }

        public static bool IsFullVersion { get; private set; }

        public static bool IsRewardedAdsDisabled { get; private set; }

        public List<ITimerUpdatable> ViewModels { get; } = new List<ITimerUpdatable>();

        public static void InitTheme()
        {
            switch (AppSettings.CurrentTheme)
            {
                case ThemeEnum.Light:
                    Current.UserAppTheme = OSAppTheme.Light;
                    break;
                case ThemeEnum.Dark:
                    Current.UserAppTheme = OSAppTheme.Dark;
                    break;
                case ThemeEnum.Manual:
                    CheckCurrentTime();
                    break;
                // UserAppTheme is reset to Unspecified first so that RequestedTheme reports the
                // system theme rather than the previous override. An Unspecified system theme
                // falls back to Light.
                case ThemeEnum.Auto:
                    Current.UserAppTheme = OSAppTheme.Unspecified;
                    switch (Current.RequestedTheme)
                    {
                        case OSAppTheme.Unspecified:
                        case OSAppTheme.Light:
                            Current.UserAppTheme = OSAppTheme.Light;
                            break;
                        case OSAppTheme.Dark:
                            Current.UserAppTheme = OSAppTheme.Dark;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// This runs synchronously even though the name ends in Async. Full unlocks both flags,
        /// while TemporaryFull only disables rewarded ads.
        /// </summary>
        public static void UpdateApplicationStateAsync()
        {
            var applicationState = FastContainer.Resolve<IBillingFacade>().GetApplicationState();

            IsFullVersion = applicationState == ApplicationStateEnum.Full;
            IsRewardedAdsDisabled = applicationState == ApplicationStateEnum.Full || applicationState == ApplicationStateEnum.TemporaryFull;
            
            // Subscribers re-evaluate ads after the flags above have been set.
            EventAggregator.Current.SendMessage(EventAggregatorKeys.CheckAdvKey);
        }

        public static void SetLanguage()
        {
            // The culture is forced only on Android, from the stored language and country. If
            // either value is empty, or the pair does not form a valid culture, en-US is used and
            // the error is reported.
            if (Device.RuntimePlatform == Device.Android)
            {
                CultureInfo cultureInfo;
                if (!string.IsNullOrEmpty(LanguageSettings.SelectedLanguage) && !string.IsNullOrEmpty(LanguageSettings.SelectedCountry))
                {
                    try
                    {
                        cultureInfo = new CultureInfo($"{LanguageSettings.SelectedLanguage}-{LanguageSettings.SelectedCountry}");
                    }
                    catch (Exception e)
                    {
                        // TryResolve with a null check is used because the crash service may not
                        // be registered when this is called.
                        FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
                        cultureInfo = new CultureInfo("en-US");
                    }
                }
                else
                {
                    cultureInfo = new CultureInfo("en-US");
                }

                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                LocalizedResources.Culture = cultureInfo;
            }


            // Дефолтный конфиг для всего апп
            TimePromptConfig.DefaultCancelText = LocalizedResources.Cancel;
            TimePromptConfig.DefaultOkText = LocalizedResources.Select_Verb;
            TimePromptConfig.DefaultUse24HourClock = true;
            TimePromptConfig.DefaultiOSTimePickerStyle = iOSPickerStyle.Wheels;

            DatePromptConfig.DefaultCancelText = LocalizedResources.Cancel;
            DatePromptConfig.DefaultOkText = LocalizedResources.Select_Verb;
            DatePromptConfig.DefaultiOSDatePickerStyle = iOSPickerStyle.Wheels;
        }

        protected override void OnStart()
        {
            // The theme handler is hooked only when the system supports dark mode. It reacts only
            // in Auto mode.
            if (DarkModeHelper.IsSystemSupportedDarkMode)
            {
                Current.RequestedThemeChanged += OnSystemThemeChanged;
            }

            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;" +
                              "android=YOUR_ANDROID_APP_SECRET;",
                  typeof(Analytics), typeof(Crashes));

            // Дергаем апи раз в день
            try
            {
                // There is no purchase check on the very first launch, because IsFirstLaunchEver
                // is read before VersionTracking.Track() runs further down. There is also no check
                // without internet access.
                if (!VersionTracking.IsFirstLaunchEver && Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // TotalDays must be greater than 1, so a check last done yesterday counts as
                    // exactly 1 day and is skipped. With a last check on Monday, the next one
                    // happens on Wednesday.
                    if ((DateTime.Today - InAppSettings.LastInAppCheckDate).TotalDays > 1)
                    {
                        this.CheckPurchasesAsync();
                    }
                }
            }
            catch (Exception e)
            {
                FastContainer.Resolve<ICrashlytics>().TrackError(e);
            }

            // Track() must come after the IsFirstLaunchEver check above so that the first session
            // is still seen as the first launch.
            VersionTracking.Track();
            AppSettings.AppOpenedCount++;

            EnableTimer();
        }


        /// <summary>
        /// Clearing the flag does not cancel the pending callback. If the app resumes before that
        /// callback runs, EnableTimer starts a new loop, and the old one ends at its next tick
        /// because its generation no longer matches.
        /// </summary>
        protected override void OnSleep()
        {
            _isTimerEnabled = false;
            EventAggregator.Current.SendMessage(EventAggregatorKeys.ApplicationSleep);
        }

        protected override void OnResume()
        {
            InitTheme();
            // Resume refreshes every registered view model before restarting the timer and
            // broadcasting ApplicationResume, so time-based values are current after the app was
            // in the background.
            foreach (var viewModel in this.ViewModels)
            {
                viewModel.ForceRefresh();
            }

            EnableTimer();
            EventAggregator.Current.SendMessage(EventAggregatorKeys.ApplicationResume);
        }

        private static void EnableTimer()
        {
            // This guard keeps one timer loop running at a time. OnStart and OnResume both call
            // this method, and without the guard each resume would add another loop sending extra
            // TimerTickKey messages.
            if (_isTimerEnabled)
            {
                return;
            }

            _isTimerEnabled = true;
            var generation = ++_timerGeneration;
            // Device.StartTimer keeps calling this callback every minute for as long as it returns
            // true, so returning _isTimerEnabled is what stops it. OnSleep clears the flag, and
            // the loop then ends at the next tick rather than at once.
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                if (generation != _timerGeneration)
                {
                    return false;
                }

                EventAggregator.Current.SendMessage(EventAggregatorKeys.TimerTickKey);
                // In Manual mode the theme depends on the clock, so the minute tick is what
                // switches between light and dark during a session. Light, Dark and Auto do not
                // need the tick.
                if (AppSettings.CurrentTheme == ThemeEnum.Manual)
                {
                    App.InitTheme();
                }
                return _isTimerEnabled;
            });
        }

        private void OnSystemThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            if (AppSettings.CurrentTheme == ThemeEnum.Auto)
            {
                App.InitTheme();
            }
        }

        private static void CheckCurrentTime()
        {
            var darkModeTime = DarkModeHelper.IsDarkModeTime();
            Current.UserAppTheme = darkModeTime ? OSAppTheme.Dark : OSAppTheme.Light;
        }

        private static void RegisterRoutes()
        {
            Routing.RegisterRoute(Routes.AboutPage, typeof(AboutPage));
            Routing.RegisterRoute(Routes.AdvisersPage, typeof(AdvisersPage));
            Routing.RegisterRoute(Routes.AdviserDetailsPage, typeof(AdviserDetailsPage));

            Routing.RegisterRoute(Routes.SleepEditorPage, typeof(SleepEditorPage));

            Routing.RegisterRoute(Routes.ChildEditorPage, typeof(ChildEditorPage));

            Routing.RegisterRoute(Routes.SettingsBackupPage, typeof(SettingsBackupPage));

            Routing.RegisterRoute(Routes.SettingsPage, typeof(MainSettingsPage));
            Routing.RegisterRoute(Routes.AppearanceSettingsPage, typeof(AppearanceSettingsPage));
            Routing.RegisterRoute(Routes.SleepListSettingsPage, typeof(SleepListStatsSettingsPage));
            Routing.RegisterRoute(Routes.SleepTableSettingsPage, typeof(ShortReviewSettingsPage));
            Routing.RegisterRoute(Routes.SettingsKnowledgeBasePage, typeof(SettingsKnowledgeBasePage));

            Routing.RegisterRoute(Routes.SleepChartSettingsPage, typeof(ChartSettingsPage));
            Routing.RegisterRoute(Routes.LanguageSettingsPage, typeof(LanguageSettingsPage));
            Routing.RegisterRoute(Routes.WidgetSettingsPage, typeof(WidgetSettingsPage));
            Routing.RegisterRoute(Routes.RatioDiagramSettingsPage, typeof(RatioDiagramSettingsPage));

            Routing.RegisterRoute(Routes.SleepNormsListPage, typeof(SleepNormListPage));
            Routing.RegisterRoute(Routes.SleepNormsEditorPage, typeof(SleepNormsEditorPage));

            Routing.RegisterRoute(Routes.NotificationListPage, typeof(NotificationListView));

            Routing.RegisterRoute(Routes.BillingPage, typeof(BillingPage));

            Routing.RegisterRoute(Routes.TimeCalcPage, typeof(TimeCalcPage));
        }

        /// <summary>
        /// All repositories share one application-wide DbContext built on the platform's
        /// ISqlitePlatform from DependencyService.
        /// </summary>
        private static void RegisterRepositories()
        {
            FastContainer.Register(_ => new DbContext(DependencyService.Get<ISqlitePlatform>())).ReusedWithin(ReuseScope.Application);

            FastContainer.Register<IChildRepository>(c => new ChildRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepRepository>(c => new SleepRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IEventsRepository>(c => new EventsRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepPlaceRepository>(c => new SleepPlaceRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepTagRepository>(c => new SleepTagRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepRelationsRepository>(c => new SleepRelationsRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepNormRepository>(c => new SleepNormsRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IBillingRepository>(c => new BillingRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IShortReviewSettingsRepository>(c => new ShortReviewShortReviewSettingsRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepListSettingsRepository>(c => new SleepListSettingsRepository(c.Resolve<DbContext>()))
                .ReusedWithin(ReuseScope.Application);
        }

        private static void RegisterServices()
        {
            // These two services use ReuseScope.None, so every Resolve creates a new instance. All
            // the other services are singletons for the application.
            FastContainer.Register<ICrashlytics>(_ => new Crashlytics()).ReusedWithin(ReuseScope.None);
            FastContainer.Register<IAnalyticsService>(_ => new AnalyticsService()).ReusedWithin(ReuseScope.None);
            FastContainer.Register<IRewardedAdvFacade>(_ => new RewardedAdvFacade()).ReusedWithin(ReuseScope.Application);
            // ICacheService is registered further down but resolved lazily inside the factories,
            // so the order of registration does not matter as long as all registrations finish
            // before the first Resolve.
            FastContainer.Register<ISleepFacade>(c => new SleepFacade(c.Resolve<ISleepRepository>(),
                c.Resolve<IEventsRepository>(), c.Resolve<ICacheService>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepNormsFacade>(c => new SleepNormsFacade(c.Resolve<ICacheService>(),
                c.Resolve<ISleepNormRepository>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IStatisticFacade>(c => new StatisticFacade(c.Resolve<ICacheService>(), c.Resolve<ISleepNormsFacade>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IChildrenFacade>(c => new ChildrenFacade(c.Resolve<ICacheService>(), c.Resolve<IChildRepository>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ITagsFacade>(c => new TagsFacade(c.Resolve<ISleepRepository>(), c.Resolve<ISleepTagRepository>(),
                    c.Resolve<ISleepRelationsRepository>(), c.Resolve<ICacheService>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepPlacesFacade>(c => new SleepPlacesFacade(c.Resolve<ISleepRepository>(),
                    c.Resolve<ISleepPlaceRepository>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IEventsFacade>(c => new EventsFacade(c.Resolve<IEventsRepository>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ICacheService>(c => new CacheService(c.Resolve<IChildRepository>(),
                c.Resolve<ISleepTagRepository>(), c.Resolve<ISleepNormRepository>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IBackupService>(c => new BackupService(c.Resolve<ISleepRepository>(), c.Resolve<IEventsRepository>(),
                c.Resolve<IChildRepository>(), c.Resolve<ISleepPlaceRepository>(), c.Resolve<ISleepTagRepository>(),
                c.Resolve<ISleepRelationsRepository>(), c.Resolve<ISleepNormRepository>(), c.Resolve<ISleepListSettingsRepository>(), c.Resolve<IShortReviewSettingsRepository>(), c.Resolve<ICacheService>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<INotificationsFacade>(_ => new NotificationsFacade()).ReusedWithin(ReuseScope.Application);

            FastContainer.Register<IBillingFacade>(c => new BillingFacade(c.Resolve<IBillingRepository>(), c.Resolve<IAnalyticsService>(),
                c.Resolve<ICrashlytics>())).ReusedWithin(ReuseScope.Application);

            FastContainer.Register<IStatsChartFacade>(_ => new StatsChartFacade()).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IExcelReportService>(c => new ExcelReportService(c.Resolve<ISleepFacade>(), c.Resolve<IEventsFacade>(), 
                c.Resolve<ICacheService>())).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<ISleepListFacade>(c => new SleepListFacade(c.Resolve<ISleepRepository>()))
                .ReusedWithin(ReuseScope.Application);
        }
    }
}
