/*
 * The main Android screen hosting the Xamarin.Forms app. OnCreate initialises the platform
 * libraries, picks a default language on first run, clears an old notification channel, creates
 * the notification channel and loads App. It then subscribes to app-wide EventAggregator messages:
 * pinning a home-screen widget, refreshing both widget sizes when the app sleeps, and loading a
 * rewarded ad. Back presses and permission results are forwarded to the popup and Essentials
 * libraries.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using Android.OS;
using Android.Runtime;
using Acr.UserDialogs;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Droid.Infrastructure.Widget;
using GallaNix.Droid.PlatformServices.Rewarded;
using GallaNix.Infrastructure.Settings;
using Java.Util;
using Plugin.LocalNotification;
using Plugin.LocalNotification.Platform.Droid;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Core;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;
using XamarinForms.Core.Helpers;
using XamarinForms.Droid.Helpers;

namespace GallaNix.Droid
{
    [Activity(Label = "@string/app_name", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView })]
    public sealed class MainActivity : FormsAppCompatActivity
    {
        private const string ChannelIdOld = "666";
        // Passed to the load callback in OnShowRewarded; nothing in this class assigns it.
        private RewardedAd _rewardedAd;

        public static string ForegroundServiceChannelId { get; } = "667";
        private static string ChannelId { get; } = "668";

        protected override void OnCreate(Bundle bundle)
        {
            // Layout resources are set before base.OnCreate, which inflates the tab bar and
            // toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // The setup steps before the try block run unguarded, so any exception they throw
            // leaves OnCreate.
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            UserDialogs.Init(this);

            Rg.Plugins.Popup.Popup.Init(this);
            MobileAds.Initialize(ApplicationContext);

            InitLanguageSettings();

            try
            {
                // The old channel is removed only on Android 8+ (where channels exist), when the
                // app has been launched before, and when the app version's major number is at most
                // 2021.
                if (VersionHelper.IsAndroid8AndHigher && !VersionTracking.IsFirstLaunchEver && AppInfo.Version.Major <= 2021)
                {
                    DeleteNotificationChannel();
                }

                NotificationCenter.CreateNotificationChannel(null);

                // Forms must be initialised before LoadApplication creates App.
                Forms.Init(this, bundle);

                LoadApplication(new App());

                // The widget subscriptions are made on a background thread, so OnCreate does not
                // wait for the pinning-support check.
                Task.Run(() =>
                {
                    if (WidgetHelper.IsWidgetPinningSupported(this))
                    {
                        App.AndroidConfig.IsWidgetPinningSupported = true;
                        EventAggregator.Current.Subscribe<int>(EventAggregatorKeys.PinWidgetKey, OnWidgetPinning);
                    }

                    EventAggregator.Current.Subscribe(EventAggregatorKeys.ApplicationSleep, OnWidgetUpdate);
                });

                EventAggregator.Current.Subscribe(EventAggregatorKeys.ShowRewardedAdvKey, OnShowRewarded);
            }
            catch (Exception e)
            {
                // Any failure in this block is logged through the crash reporter, if one is
                // registered, and is not rethrown.
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        // Runs only when no language is stored, so a saved choice is never overwritten. Only
        // English and Russian are kept; for example a device locale of de_DE is stored as en / US,
        // while ru_RU stays ru / RU.
        private static void InitLanguageSettings()
        {
            if (string.IsNullOrEmpty(LanguageSettings.SelectedLanguage))
            {
                try
                {
                    var lang = Locale.Default.Language;
                    var country = Locale.Default.Country;

                    if (lang != "en" && lang != "ru")
                    {
                        lang = "en";
                        country = "US";
                    }

                    LanguageSettings.SelectedLanguage = lang;
                    LanguageSettings.SelectedCountry = country;
                }
                catch (Exception e)
                {
                    FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);

                    // If reading the locale throws, the same en / US fallback is stored.
                    LanguageSettings.SelectedLanguage = "en";
                    LanguageSettings.SelectedCountry = "US";
                }
            }
        }

        public override async void OnBackPressed()
        {
            // The lambda runs the default back behaviour; when the popup plugin returns true, the
            // top popup is removed instead.
            if (Rg.Plugins.Popup.Popup.SendBackPressed(() =>
            {
                base.OnBackPressed();
            }))
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials must see the result so its pending permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void OnWidgetUpdate()
        {
            WidgetHelper.UpdateWidget(this, typeof(WidgetSmall));
            WidgetHelper.UpdateWidget(this, typeof(WidgetWide));
        }

        private void OnWidgetPinning(int type)
        {
            // The message's integer payload is cast to the shared widget type enum; values other
            // than Small and Wide are ignored.
            switch ((Xamarin.Core.Infrastructure.Widgets.WidgetType)type)
            {
                case Xamarin.Core.Infrastructure.Widgets.WidgetType.Small:
                    WidgetHelper.PinWidget(this, typeof(WidgetSmall));
                    break;

                case Xamarin.Core.Infrastructure.Widgets.WidgetType.Wide:
                    WidgetHelper.PinWidget(this, typeof(WidgetWide));
                    break;

                default:
                    break;
            }
        }

        private void OnShowRewarded()
        {
            RewardedAd.Load(Xamarin.Essentials.Platform.AppContext, AdMobKeys.RewardedKey, AdvHelper.GetRequest(), new CustomRewardedAdLoadCallback(_rewardedAd));
        }

        private void DeleteNotificationChannel()
        {
            var manager = (NotificationManager)GetSystemService(NotificationService);

            // The channel is looked up first so deletion happens only when it exists; a null
            // manager skips the step.
            if (manager?.GetNotificationChannel(ChannelIdOld) != null)
            {
                manager.DeleteNotificationChannel(ChannelIdOld);
            }
        }
    }
}
