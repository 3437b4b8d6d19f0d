/*
 * Reports whether the app is exempt from Android battery optimization and opens the system screen
 * where that exemption is managed. Both members act only on Android 6 and higher, where the power
 * manager offers this check.
 */
using Android.App;
using Android.Content;
using Android.OS;
using GallaNix.Infrastructure.PlatformServices;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using XamarinForms.Droid.Helpers;
using Application = Android.App.Application;

namespace GallaNix.Droid.PlatformServices
{
	public sealed class PlatformBatteryInfo : IPlatformBatteryInfo
	{
		public void GoToSettings()
		{
			if (VersionHelper.IsAndroid6AndHigher)
			{
				var intent = new Intent();
				intent.SetAction(Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings);
				// NewTask is required because the activity is started from the application context
				// rather than from an Activity. A failed start is only logged to the crash
				// reporter, if one is registered.
				intent.SetFlags(ActivityFlags.NewTask);

				try
				{
					Platform.AppContext.StartActivity(intent);
				}
				catch (System.Exception ex)
				{
					FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
				}
			}
		}

		public bool IsIgnoredBatteryOptimizations()
		{
			if (VersionHelper.IsAndroid6AndHigher)
			{
				var powerManager = (PowerManager)Application.Context.GetSystemService(Context.PowerService);
				return powerManager.IsIgnoringBatteryOptimizations(AppInfo.PackageName);
			}

			// Below Android 6 the answer is always true, so callers see no exemption to ask for.
			return true;
		}
	}
}
