/*
 * Shows the device's pending local notifications that are still in the future, sorted by time. The
 * user can add one through a popup editor, cancel one from a bottom-sheet menu, or cancel all
 * after confirming. Each change path waits two seconds and then rebuilds the whole list through
 * InitAsync, which replaces the bound collection rather than editing it. InputTransparent serves
 * as a re-entry guard for refreshing and adding. The instance adds itself to the application's
 * ViewModels collection so that code holding that collection can call ForceRefresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Notifications.ViewModels.Items;
using GallaNix.Areas.Notifications.Views.Dialogs;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using Plugin.LocalNotification;
using XamarinForms.Core.Infrastructure.Interfaces;
using XamarinForms.Core.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using XamarinForms.Core.Controls.BottomSheets.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GallaNix.Areas.Notifications.ViewModels
{
	public sealed class NotificationListViewModel : ViewModelBase, ITimerUpdatable
	{
		private readonly INotificationsFacade _notificationsFacade;

		#region Init method

		/// <summary>
		/// Because this is async void, every exception is caught here. The flag stops overlapping
		/// refreshes, and it is cleared in the catch so a failed load does not leave the view
		/// blocked. InitAsync runs on the main thread because it replaces a bound collection.
		/// </summary>
		public async void ForceRefresh()
		{
			try
			{
				if (InputTransparent)
				{
					return;
				}
				InputTransparent = true;

				await MainThread.InvokeOnMainThreadAsync(InitAsync);

				InputTransparent = false;
			}
			catch (Exception e)
			{
				InputTransparent = false;
				Crashlytics.TrackError(e);
			}
		}

		public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
		{
			// Reloads on the first appearance, or whenever the caller passes a NeedRefreshData
			// key, whose value is ignored. Otherwise the previous list is kept. IsInitCompleted is
			// set only after InitAsync returns.
			if (navigationParameters.ContainsKey("NeedRefreshData") || !IsInitCompleted)
			{
				ShowAnimation();
				await InitAsync();
				HideAnimation();

				IsInitCompleted = true;
			}
		}

		#endregion
		#region Ctor

		public NotificationListViewModel()
		{
			_notificationsFacade = FastContainer.Resolve<INotificationsFacade>();

			// The Contains check keeps repeated constructions of the same instance from
			// registering twice.
			if (Application.Current is App app && !app.ViewModels.Contains(this))
			{
				app.ViewModels.Add(this);
			}
		}

		#endregion

		public ObservableCollection<NotificationItemViewModel> Notifications
		{
			get => _items;
			private set => SetProperty(ref _items, value);
		}

		#region Commands

		/// <summary>
		/// Each read of these properties creates a new AsyncCommand instance.
		/// </summary>
		public ICommand AddNotificationCommand => new AsyncCommand(OnAddNotification);

		private ICommand ShowNotificationMenuCommand => new AsyncCommand<NotificationItemViewModel>(OnShowNotificationMenu);

		private ICommand CancelNotificationCommand => new AsyncCommand<NotificationItemViewModel>(OnCancelNotification);

		public ICommand CancelAllNotificationsCommand => new AsyncCommand(OnCancelAllNotifications);

		private async Task OnAddNotification()
		{
			if (InputTransparent)
			{
				return;
			}
			InputTransparent = true;

			// The editor is opened with a null argument. The list reload is tied to the dialog's
			// Disappearing event rather than to the end of this method.
			var page = new NotificationEditorDialogView(null);
			page.Disappearing += OnDialogDisappearing;

			await PopupNavigation.Instance.PushAsync(page);

			InputTransparent = false;
		}

		private async Task OnShowNotificationMenu(NotificationItemViewModel notification)
		{
			if (notification is null)
			{
				return;
			}

			var title = notification.DateString.ToString() ?? "";

			// Builds a one-entry sheet titled with the item's time string, whose cancel entry
			// passes the item itself as the command parameter.
			await PopupHelper.ShowBottomSheetAsync(new List<BottomSheetItemBase>
			{
				new BottomSheetItemWithIcon(Icons.DeleteIcon, LocalizedResources.NotificationList_CancelNotification, true)
				{
					Command = CancelNotificationCommand,
					CommandParameter = notification
				}
			}, title);
		}

		private async Task OnCancelNotification(NotificationItemViewModel? notification)
		{
			// Popups are closed first, so the sheet goes away even when there is nothing to
			// cancel.
			await PopupHelper.ClosePopupsAsync();

			if (notification is null)
			{
				return;
			}

			ShowAnimation();

			NotificationCenter.Current.Cancel(notification.NotificationId);

			// The pending list is read again only after a fixed two-second wait following the
			// cancel request.
			await Task.Delay(2000);

			await InitAsync();

			HideAnimation();
		}

		private async Task OnCancelAllNotifications()
		{
			if (InputTransparent)
			{
				return;
			}

			ShowAnimation();

			var result = await DisplayAlert(
				LocalizedResources.Warning,
				LocalizedResources.NotificationList_CancelAll_Question,
				LocalizedResources.Yes,
				LocalizedResources.No);

			// Cancels and reloads only on Yes; the animation is hidden either way.
			if (result)
			{
				NotificationCenter.Current.CancelAll();

				await Task.Delay(2000);

				await InitAsync();
			}

			HideAnimation();
		}

		#endregion

		private async Task InitAsync()
		{
			// Drops requests with no NotifyTime and those already past, then sorts ascending. For
			// example, one due five minutes ago and one with no schedule are both excluded,
			// leaving, say, 18:00 before 21:30.
			var notifications = (await NotificationCenter.Current.GetPendingNotificationList())
				.Where(x => x.Schedule.NotifyTime.HasValue && x.Schedule.NotifyTime.Value > DateTime.Now)
				.OrderBy(x => x.Schedule.NotifyTime)
				.Select(x => new NotificationItemViewModel(x) { Command = ShowNotificationMenuCommand })
				.ToArray();

			// First and last flags are set on the array before it is wrapped, so items carry them
			// from the moment they are bound.
			UiListHelper.SetFirstAndLast(notifications);

			Notifications = new ObservableCollection<NotificationItemViewModel>(notifications);
		}

		private async void OnDialogDisappearing(object sender, EventArgs e)
		{
			((NotificationEditorDialogView)sender).Disappearing -= OnDialogDisappearing;

			// The handler was detached just above, so this reload runs once per dialog instance.
			ShowAnimation();

			await Task.Delay(2000);

			await InitAsync();

			HideAnimation();
		}

		private ObservableCollection<NotificationItemViewModel>? _items;
	}
}
