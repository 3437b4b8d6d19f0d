using System;
using System.Threading.Tasks;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Plugin.LocalNotification;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;

namespace GallaNix.Infrastructure.Services
{
	/// <summary>
	/// Schedules local sleep or wake reminders. Each new reminder takes the next stored
	/// NotificationId, and that id is the handle Cancel expects.
	/// </summary>
	public sealed class NotificationsFacade : INotificationsFacade
	{
		/// <summary>
		/// Zero or negative intervals do nothing and return false. False is also returned when
		/// permission is missing, whether or not the user opens settings.
		/// </summary>
		public async Task<bool> CreateAsync(TimeSpan interval, bool forSleep = true)
		{
			bool result = false;
			if (interval.IsGreatThanZero())
			{
				if (await PermissionHelper.HasNotificationsPermission())
				{
					// The id is incremented before the request is built, so CreateImplementation
					// reads the new value from settings.
					NotificationSettings.NotificationId++;
					if (forSleep)
					{
						// Only this overload records the last chosen duration, per reminder kind.
						// The date overload leaves it unchanged.
						NotificationSettings.LastSleepNotificationDuration = TimeSpanHelper.ParseFromTimeSpan(interval);
					}
					else
					{
						NotificationSettings.LastWakeNotificationDuration = TimeSpanHelper.ParseFromTimeSpan(interval);
					}
					// The interval is measured from now, in local time.
					DateTime notifyTime = DateTime.Now.Add(interval);
					await Task.Run(delegate
					{
						CreateImplementation(notifyTime, forSleep);
					});
					result = true;
				}
				else if (await Application.Current.MainPage.DisplayAlert(LocalizedResources.Error, LocalizedResources.Notifications_Error_Permissions, LocalizedResources.GoToSettings, LocalizedResources.Cancel))
				{
					AppInfo.ShowSettingsUI();
				}
			}
			return result;
		}

		public async Task<bool> CreateAsync(DateTime date, bool forSleep = true)
		{
			bool result = false;
			// Dates that are not in the future are ignored and return false.
			if (date > DateTime.Now)
			{
				if (await PermissionHelper.HasNotificationsPermission())
				{
					NotificationSettings.NotificationId++;
					DateTime notifyTime = date;
					await Task.Run(delegate
					{
						CreateImplementation(notifyTime, forSleep);
					});
					result = true;
				}
				else if (await Application.Current.MainPage.DisplayAlert(LocalizedResources.Error, LocalizedResources.Notifications_Error_Permissions, LocalizedResources.GoToSettings, LocalizedResources.Cancel))
				{
					AppInfo.ShowSettingsUI();
				}
			}
			return result;
		}

		public void Cancel(string notificationId)
		{
			// Throws if notificationId is not an integer string.
			NotificationCenter.Current.Cancel(int.Parse(notificationId));
		}

		public void CancelAll()
		{
			NotificationCenter.Current.CancelAll();
		}

		/// <summary>
		/// Builds and shows the request. On Android it also sets the app channel, the icons and
		/// high priority.
		/// </summary>
		private void CreateImplementation(DateTime notifyTime, bool forSleep)
		{
			string text = (forSleep ? LocalizedResources.Notifications_SleepNotification : LocalizedResources.Notifications_WakeNotification);
			string text2 = (forSleep ? LocalizedResources.Notifications_SleepMessage : LocalizedResources.Notifications_WakeMessage);
			NotificationRequest notificationToSystem = new NotificationRequest
			{
				Title = text,
				Description = text2,
				NotificationId = NotificationSettings.NotificationId,
				Schedule = 
				{
					NotifyTime = notifyTime
				}
			};
			DeviceHelper.OnAndroid(delegate
			{
				notificationToSystem.Android.ChannelId = App.AndroidConfig.AndroidNotificationChannelId;
				notificationToSystem.Android.IconSmallName = new Plugin.LocalNotification.AndroidOption.AndroidIcon("ic_notification");
				notificationToSystem.Android.IconLargeName = new Plugin.LocalNotification.AndroidOption.AndroidIcon("ic_notification");
				notificationToSystem.Android.Priority = NotificationPriority.High;
			});
			NotificationCenter.Current.Show(notificationToSystem);
		}
	}
}
