/*
 * Wraps one pending local-notification request for display in a list, exposing its id and
 * description, a formatted scheduled time and the time left until it fires. The list owner sets
 * IsFirst and IsLast, and whoever builds the item assigns Command.
 */
using System;
using System.Text;
using System.Windows.Input;
using GallaNix.Infrastructure.Helpers;
using Plugin.LocalNotification;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace GallaNix.Areas.Notifications.ViewModels.Items
{
	public sealed class NotificationItemViewModel : NotifyObject, IUiListItem
	{
		public bool IsFirst
		{
			get => _isFirst;
			set => SetProperty(ref _isFirst, value);
		}

		public bool IsLast
		{
			get => _isLast;
			set => SetProperty(ref _isLast, value);
		}

		public NotificationItemViewModel(NotificationRequest innerItem)
		{
			_innerItem = innerItem;

			// RestOfTime is computed once, here, against DateTime.Now and is not refreshed later.
			// It stays null when the request has no NotifyTime. For example, a notification due at
			// 14:45 seen at 13:00 passes a 1 h 45 min span to the helper.
			if (_innerItem.Schedule.NotifyTime.HasValue)
			{
				var period = StringHelper.GetHoursAndMinutesNominativeString(
					_innerItem.Schedule.NotifyTime.Value - DateTime.Now);

				// When the helper returns null or empty, the less-than-a-minute text is shown
				// instead.
				if (string.IsNullOrEmpty(period))
				{
					period = Resources.LocalizedResources.Common_Duration_LessMinute;
				}

				RestOfTime = period;
			}
		}

		public int NotificationId => _innerItem.NotificationId;

		public string Description => _innerItem.Description;

		public string DateString
		{
			get
			{
				// The result is empty when there is no NotifyTime. Otherwise it is always "HH:mm",
				// with ", dd MMM" appended only for a later calendar day. A time later today shows
				// just the hour and minute, while the same time tomorrow also shows day and
				// abbreviated month in the current culture.
				var description = new StringBuilder();
				if (_innerItem.Schedule.NotifyTime.HasValue)
				{
					var dateTime = _innerItem.Schedule.NotifyTime.Value;
					description.Append(dateTime.ToString("HH:mm"));
					if (dateTime.Date > DateTime.Today.Date)
					{
						description.Append(", " + dateTime.ToString("dd MMM"));
					}
				}

				return description.ToString();
			}
		}

		public string RestOfTime
		{
			get => _restOfTime;
			private set => SetProperty(ref _restOfTime, value);
		}

		public ICommand Command { get; set; }

		private bool _isFirst;

		private bool _isLast;

		private readonly NotificationRequest _innerItem;

		private string _restOfTime;
	}
}
