/*
 * Backs the popup that creates a notification either as an interval from now or at a chosen date
 * and time. The constructor sets the defaults: interval mode, one hour, half an hour from now, and
 * today. Init then picks the sleep or wake kind and loads the last interval stored in settings for
 * that kind. OnSave hands the values for the active mode to the notifications facade and closes
 * the popup. Derived texts and IsValid are computed on read and raised by hand from the setters
 * they depend on.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Infrastructure;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using Plugin.LocalNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Models;
using Xamarin.Forms;

namespace GallaNix.Areas.Notifications.Views.Dialogs
{
	public sealed class NotificationEditorDialogViewModel : NotifyObject
	{
		private bool _isInProgress;

		private readonly INotificationsFacade _notificationsFacade;

		#region Init method

		public void Init(bool? forSleep)
		{
			// A null argument is treated as sleep.
			var type = forSleep ?? true;
			ForSleep = type;

			// This writes the field directly, so Interval, IsValid and IntervalText are raised
			// explicitly below.
			_interval = TimeSpanHelper.ParseFromString(type
				? NotificationSettings.LastSleepNotificationDuration
				: NotificationSettings.LastWakeNotificationDuration);

			OnPropertyChanged(nameof(Interval));
			OnPropertyChanged(nameof(IsValid));
			OnPropertyChanged(nameof(IntervalText));
		}

		#endregion
		#region Ctor

		public NotificationEditorDialogViewModel()
		{
			_isInterval = true;
			_interval = TimeSpan.FromHours(1);
			// Near midnight this wraps: at 23:50 it gives 00:20 while _date stays today.
			_time = DateTime.Now.AddMinutes(30).TimeOfDay;
			_date = DateTime.Today;

			_notificationsFacade = FastContainer.Resolve<INotificationsFacade>();
		}

		#endregion
		#region Commands

		public ICommand SaveCommand => new AsyncCommand(OnSave);

		private async Task OnSave()
		{
			// A zero interval blocks saving in interval mode only.
			if (IsInterval && Interval.IsZero())
			{
				return;
			}

			// The flag blocks a second save while the facade call and popup close are still being
			// awaited.
			if (_isInProgress)
			{
				return;
			}

			_isInProgress = true;

			if (IsInterval)
			{
				await _notificationsFacade.CreateAsync(Interval, ForSleep);
			}
			else
			{
				// Takes only the calendar day from Date and the hour and minute from Time, with
				// seconds set to zero. A Time of 07:05:42 becomes 07:05:00.
				var t = new DateTime(Date.Year, Date.Month, Date.Day, Time.Hours, Time.Minutes, 0);
				await _notificationsFacade.CreateAsync(t, ForSleep);
			}

			await PopupNavigation.Instance.PopAsync();

			_isInProgress = false;
		}

		#endregion

		public bool ForSleep
		{
			get => _forSleep;
			set => SetProperty(ref _forSleep, value);
		}

		public bool IsInterval
		{
			get => _isInterval;
			set => SetProperty(ref _isInterval, value);
		}

		public TimeSpan Interval
		{
			get => _interval;
			set
			{
				SetProperty(ref _interval, value);
				// IsValid and IntervalText derive from Interval, so they are raised after every
				// set, even when the value is unchanged.
				OnPropertyChanged(nameof(IsValid));
				OnPropertyChanged(nameof(IntervalText));
			}
		}
		public FormattedString IntervalText => StringHelper.GetPrimaryFormattedTime(Interval);

		public TimeSpan Time
		{
			get => _time;
			set
			{
				SetProperty(ref _time, value);
				OnPropertyChanged(nameof(TimeText));
			}
		}
		public FormattedString TimeText => StringHelper.GetPrimaryFormattedTime(Time);

		public DateTime Date
		{
			get => _date;
			set
			{
				SetProperty(ref _date, value);
				// MinimumTime depends on whether Date is today, so it is raised on every date
				// change.
				OnPropertyChanged(nameof(MinimumTime));
				OnPropertyChanged(nameof(DateText));
			}
		}
		public FormattedString DateText => StringHelper.GetPrimaryFormattedDate(Date, "dd MMM");

		/// <summary>
		/// Only the interval is checked; date-and-time mode is not validated here.
		/// </summary>
		public bool IsValid => Interval.IsGreatThanZero();

		private bool _forSleep;
		private bool _isInterval;
		private TimeSpan _interval;
		private TimeSpan _time;
		private DateTime _date;
		/// <summary>
		/// When today is selected this is the current time of day; for any other date it is 00:00.
		/// The value is taken at each read and is not raised as the clock advances.
		/// </summary>
		public TimeSpan MinimumTime => Date.Date == DateTime.Now.Date ? DateTime.Now.TimeOfDay : TimeSpan.Zero;
		/// <summary>
		/// This includes the current time of day and is reevaluated on every read.
		/// </summary>
		public DateTime MinimumDate => DateTime.Now;
	}
}
