/*
 * Backs the main settings screen: each time it appears it refreshes the displayed theme, tracking
 * and (on Android only) language labels from stored settings. Navigation commands push a Shell
 * route, and the InputTransparent flag blocks a second tap while the first navigation is awaited.
 * Toggles and times read and write stored settings directly, with no field of their own. Toggles
 * that affect the sleep list queue a NeedRefreshData parameter for SleepListPage, so that page
 * reloads the next time it is shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Settings.ViewModels
{
	public sealed class MainSettingsViewModel : ViewModelBase
	{
		#region Fields
		private string _selectedLanguage;

		private string _currentTheme;

		private string _currentTransparency;
		#endregion


		#region Public methods
		/// <summary>
		/// The labels are rebuilt on every appearing, so changes made on subpages show up when the
		/// user returns here.
		/// </summary>
		public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
		{
			CurrentTheme = AppThemeHelper.GetThemeTitle(AppSettings.CurrentTheme);

			CurrentTransparency = AppTransparencyHelper.GetTranslation(IosSettings.AppTrackingType);

			// Off Android, SelectedLanguage is never assigned and stays at its last value, which
			// is null when nothing has set it.
			if (Device.RuntimePlatform == Device.Android)
			{
				SelectedLanguage = LanguageHelper.GetSelectedLanguageTitle(LanguageSettings.SelectedLanguage,
					LanguageSettings.SelectedCountry);
			}
			
			return base.OnAppearingAsync(navigationParameters);
		}

		public MainSettingsViewModel()
		{
        }
		#endregion


		#region Commands
		public ICommand GoToLanguageSettingsCommand => new AsyncCommand(OnGoToLanguageSettings);

		public ICommand GoToAppearanceSettingsCommand => new AsyncCommand(OnGoToAppearanceSettings);

		public ICommand GoToSleepListSettingsCommand => new AsyncCommand(OnGoToSleepListSettings);

		public ICommand GoToSleepTableSettingsCommand => new AsyncCommand(OnGoToSleepTabletSettings);

		public ICommand GoToKnowledgeBaseSettingsCommand => new AsyncCommand(OnGoToKnowledgeBaseSettings);

		public ICommand GoToChartSettingsCommand => new AsyncCommand(OnGoToChartSettings);

		public ICommand GoToWidgetSettingsCommand => new AsyncCommand(OnGoToWidgetSettings);

		public ICommand GoToAppTrackingSettingsCommand => new Command(OnGoToAppTrackingSettings);
		#endregion


		#region Methods
		/// <summary>
		/// Returns at once if a navigation is already in flight; the flag is raised before the
		/// await and lowered after it, so repeated taps during the transition start only one
		/// navigation.
		/// </summary>
		private async Task OnGoToLanguageSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.LanguageSettingsPage);

			InputTransparent = false;
		}

		/// <summary>
		/// Same guard-and-navigate pattern as the language command, targeting the appearance page.
		/// </summary>
		private async Task OnGoToAppearanceSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.AppearanceSettingsPage);

			InputTransparent = false;
		}

		private async Task OnGoToSleepListSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.SleepListSettingsPage);

			InputTransparent = false;
		}

		private async Task OnGoToSleepTabletSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.SleepTableSettingsPage);

			InputTransparent = false;
		}

		private async Task OnGoToKnowledgeBaseSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.SettingsKnowledgeBasePage);

			InputTransparent = false;
		}

		private async Task OnGoToChartSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.SleepChartSettingsPage);

			InputTransparent = false;
		}

		private async Task OnGoToWidgetSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			await Shell.Current.GoToAsync(Routes.WidgetSettingsPage);

			InputTransparent = false;
		}

		/// <summary>
		/// Unlike the others this runs synchronously: AppInfo.ShowSettingsUI opens the app's page
		/// in the system settings. The flag is raised and lowered around that one call.
		/// </summary>
		private void OnGoToAppTrackingSettings()
		{
			if (InputTransparent)
			{
				return;
			}

			InputTransparent = true;

			AppInfo.ShowSettingsUI();

			InputTransparent = false;
		}
		#endregion


		#region Properties
		public string SelectedLanguage
		{
			get => _selectedLanguage;

			private set => SetProperty(ref _selectedLanguage, value);
		}

		public string CurrentTheme
		{
			get => _currentTheme;

			private set => SetProperty(ref _currentTheme, value);
		}

		public string CurrentTransparency
		{
			get => _currentTransparency;

			private set => SetProperty(ref _currentTransparency, value);
		}

		/// <summary>
		/// The getter reads AppSettings directly, so the switch always reflects the stored value
		/// rather than a cached copy.
		/// </summary>
		public bool ShowSleepPlaces
		{
			get => AppSettings.ShowSleepPlaces;

			set
			{
				AppSettings.ShowSleepPlaces = value;
				OnPropertyChanged(nameof(ShowSleepPlaces));
				// Queues NeedRefreshData for SleepListPage so that page receives it on its next
				// appearing.
				NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
			}
		}

		public bool ShowSleepEvents
		{
			get => AppSettings.ShowSleepEvents;

			set
			{
				AppSettings.ShowSleepEvents = value;
				OnPropertyChanged(nameof(ShowSleepEvents));
				NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
			}
		}

		public bool ShowTags
		{
			get => AppSettings.ShowTags;

			set
			{
				AppSettings.ShowTags = value;
				OnPropertyChanged(nameof(ShowTags));
				NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
			}
		}

		/// <summary>
		/// The day's automatic end is stored as NightTimeHelper.NightTimeStart; AutoDayStart below
		/// maps to NightTimeEnd.
		/// </summary>
		public TimeSpan AutoDayEnd
		{
			get => NightTimeHelper.NightTimeStart;

			set
			{
				NightTimeHelper.NightTimeStart = value;
				OnPropertyChanged(nameof(AutoDayEnd));
				// AutoDayEndText is computed from AutoDayEnd, so it must be raised separately or a
				// label bound to it would keep showing the old time.
				OnPropertyChanged(nameof(AutoDayEndText));
			}
		}

		public FormattedString AutoDayEndText => StringHelper.GetSecondaryFormattedTime(AutoDayEnd);

		public TimeSpan AutoDayStart
		{
			get => NightTimeHelper.NightTimeEnd;

			set
			{
				NightTimeHelper.NightTimeEnd = value;
				OnPropertyChanged(nameof(AutoDayStart));
				// Same reason as AutoDayEnd: the derived text has no setter of its own to raise a
				// change.
				OnPropertyChanged(nameof(AutoDayStartText));
			}
		}

		public FormattedString AutoDayStartText => StringHelper.GetSecondaryFormattedTime(AutoDayStart);

		/// <summary>
		/// True only on iOS at version 14.4 or later; any other platform or an older iOS hides the
		/// tracking entry.
		/// </summary>
		public bool IsAppTrackingVisible => Device.RuntimePlatform == Device.iOS && VersionHelper.IsEqualOrGreater(14, 4);
		#endregion
	}
}
