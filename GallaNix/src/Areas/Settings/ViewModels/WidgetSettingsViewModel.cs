/*
 * Backs the widget settings page, where the user picks a theme for the widgets, sets a manual
 * dark-mode time range, previews the widgets, pins them and checks battery optimization. Items
 * holds one selectable entry per theme, and each entry's Id is the ThemeEnum value as an int. The
 * page subscribes to every entry's PropertyChanged while it is shown; the handler writes the
 * chosen theme to WidgetSettings and raises the properties that depend on it. The preview images
 * are chosen from the stored theme, the system theme or the dark-mode time range. Pin requests are
 * sent through EventAggregator as an int widget type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Settings.Views;
using GallaNix.Infrastructure;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.PlatformServices;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Xamarin.Core.Helpers;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Settings.ViewModels
{
    public sealed class WidgetSettingsViewModel : ViewModelBase
    {
        #region -- Overrides --

        /// <summary>
        /// Subscribes to every item when the page appears, and OnDisappearing removes the same
        /// handlers, so repeated visits don't add duplicate handlers.
        /// </summary>
        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            foreach (var item in Items)
            {
                item.PropertyChanged += OnThemePropertyChanged;
            }

            // The battery state is read anew on each access, so raising this when the page appears
            // updates the text after a return from the system settings.
            OnPropertyChanged(nameof(BatteryText));

            return base.OnAppearingAsync(navigationParameters);
        }

        public override void OnDisappearing()
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= OnThemePropertyChanged;
            }

            base.OnDisappearing();
        }

        #endregion


        #region -- Public properties --

        /// <summary>
        /// Filled once in the constructor and never replaced.
        /// </summary>
        public ObservableCollection<SelectableItem> Items { get; }

        /// <summary>
        /// True only on Android, and only when the Android config also reports that widget pinning
        /// is supported.
        /// </summary>
        public bool IsWidgetPinningSupported => Device.RuntimePlatform == Device.Android && App.AndroidConfig.IsWidgetPinningSupported;

        /// <summary>
        /// The start and end pickers matter only for the Manual theme.
        /// </summary>
        public bool IsDarkModeIntervalVisible => WidgetSettings.WidgetTheme == ThemeEnum.Manual;

        /// <summary>
        /// Stored through WidgetDarkModeHelper. Both previews are raised too, because under the
        /// Manual theme they depend on whether the current time falls in this range.
        /// </summary>
        public TimeSpan DarkModeStart
        {
            get => WidgetDarkModeHelper.DarkModeStart;
            set
            {
                WidgetDarkModeHelper.DarkModeStart = value;
                OnPropertyChanged(nameof(DarkModeStart));
                OnPropertyChanged(nameof(SmallWidgetPreview));
                OnPropertyChanged(nameof(WideWidgetPreview));
                OnPropertyChanged(nameof(DarkModeStartText));
            }
        }

        public FormattedString DarkModeStartText => GallaNix.Infrastructure.Helpers.StringHelper.GetSecondaryFormattedTime(DarkModeStart);

        public TimeSpan DarkModeEnd
        {
            get => WidgetDarkModeHelper.DarkModeEnd;
            set
            {
                WidgetDarkModeHelper.DarkModeEnd = value;
                OnPropertyChanged(nameof(DarkModeEnd));
                OnPropertyChanged(nameof(SmallWidgetPreview));
                OnPropertyChanged(nameof(WideWidgetPreview));
                OnPropertyChanged(nameof(DarkModeEndText));
            }
        }

        public FormattedString DarkModeEndText => GallaNix.Infrastructure.Helpers.StringHelper.GetSecondaryFormattedTime(DarkModeEnd);

        /// <summary>
        /// Dark selects the dark image. Auto follows the app's requested system theme, and Manual
        /// follows IsDarkModeTime. Light, and any other value, falls through to the light image.
        /// WideWidgetPreview uses the same rules with the wide image names.
        /// </summary>
        public ImageSource SmallWidgetPreview
        {
            get
            {
                switch (WidgetSettings.WidgetTheme)
                {
                    case ThemeEnum.Dark:
                        return ImageSource.FromFile("widget_small_dark_preview");
                    case ThemeEnum.Auto:
                        return Application.Current.RequestedTheme == OSAppTheme.Dark
                            ? ImageSource.FromFile("widget_small_dark_preview")
                            : ImageSource.FromFile("widget_small_light_preview");
                    case ThemeEnum.Manual:
                        return WidgetDarkModeHelper.IsDarkModeTime()
                            ? ImageSource.FromFile("widget_small_dark_preview")
                            : ImageSource.FromFile("widget_small_light_preview");
                    default:
                        return ImageSource.FromFile("widget_small_light_preview");
                }
            }
        }

        public ImageSource WideWidgetPreview
        {
            get
            {
                switch (WidgetSettings.WidgetTheme)
                {
                    case ThemeEnum.Dark:
                        return ImageSource.FromFile("widget_wide_dark_preview");
                    case ThemeEnum.Auto:
                        return Application.Current.RequestedTheme == OSAppTheme.Dark
                            ? ImageSource.FromFile("widget_wide_dark_preview")
                            : ImageSource.FromFile("widget_wide_light_preview");
                    case ThemeEnum.Manual:
                        return WidgetDarkModeHelper.IsDarkModeTime()
                            ? ImageSource.FromFile("widget_wide_dark_preview")
                            : ImageSource.FromFile("widget_wide_light_preview");
                    default:
                        return ImageSource.FromFile("widget_wide_light_preview");
                }
            }
        }

        /// <summary>
        /// Shown only on Android with an OS major version of 6 or higher.
        /// </summary>
        public bool IsBatteryOptionsVisible => Device.RuntimePlatform == Device.Android && DeviceInfo.Version.Major >= 6;

        /// <summary>
        /// Asks the platform battery service on every read; the value isn't cached.
        /// </summary>
        public bool IsIgnoredBatteryOptimizations => DependencyService.Get<IPlatformBatteryInfo>().IsIgnoredBatteryOptimizations();

        public bool IsGoToSettingsVisible => IsBatteryOptionsVisible && !IsIgnoredBatteryOptimizations;

        public string BatteryText => IsIgnoredBatteryOptimizations ? LocalizedResources.Settings_Battery_Ignore : LocalizedResources.Settings_Battery_NotIgnore;

        #endregion


        #region -- Private helpers --

        /// <summary>
        /// Runs on any property change of any item, not only on selection. All handlers are
        /// detached first, so property changes that the items raise during SetSelection can't
        /// re-enter this method, and they are attached again at the end. The sending item is then
        /// treated as the chosen one.
        /// </summary>
        private void OnThemePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= OnThemePropertyChanged;
            }
            SelectableHelper.SetSelection(sender as ISelectable, Items, false);
            if (sender is SelectableItem theme)
            {
                // The cast turns the Id back into a theme. This works because the constructor
                // builds each Id from a ThemeEnum value; the setting is written only when it
                // actually changes.
                var newTheme = (ThemeEnum)theme.Id;
                if (WidgetSettings.WidgetTheme != newTheme)
                {
                    WidgetSettings.WidgetTheme = newTheme;
                }
            }
            OnPropertyChanged(nameof(IsDarkModeIntervalVisible));
            OnPropertyChanged(nameof(SmallWidgetPreview));
            OnPropertyChanged(nameof(WideWidgetPreview));
            foreach (var item in Items)
            {
                item.PropertyChanged += OnThemePropertyChanged;
            }
        }

        #endregion


        #region -- ICommand implementation --

        /// <summary>
        /// Each read creates a new command.
        /// </summary>
        public ICommand PinSmallWidgetCommand => new Command(OnPinSmallWidget);

        public ICommand PinWideWidgetCommand => new Command(OnPinWideWidget);

        public ICommand SelectItemCommand => new Command<SelectableItem>(OnSelectItem);

        public ICommand GoToBatterySettings => new Command(OnGoToBatterySettings);

        private void OnSelectItem(SelectableItem item)
        {
            if (item == null)
            {
                return;
            }

            item.IsSelected = true;
        }

        private void OnPinSmallWidget()
        {
            // The widget type goes out as an int under PinWidgetKey.
            EventAggregator.Current.SendMessage(EventAggregatorKeys.PinWidgetKey, (int)WidgetType.Small);
        }

        private void OnPinWideWidget()
        {
            EventAggregator.Current.SendMessage(EventAggregatorKeys.PinWidgetKey, (int)WidgetType.Wide);
        }

        /// <summary>
        /// InputTransparent is set around the platform call so that a tap arriving while it runs is
        /// ignored. It is cleared as soon as the call returns.
        /// </summary>
        private void OnGoToBatterySettings()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            DependencyService.Get<IPlatformBatteryInfo>().GoToSettings();

            InputTransparent = false;
        }

        #endregion


        #region -- Constructors --

        public WidgetSettingsViewModel()
        {
            // Each entry starts selected only if it matches the stored theme. Light, Dark and
            // Manual are always present; Auto is added last, and only when the system supports
            // dark mode.
            Items = new ObservableCollection<SelectableItem>
            {
                new SelectableItem((int) ThemeEnum.Light, AppThemeHelper.GetThemeTitle(ThemeEnum.Light), WidgetSettings.WidgetTheme == ThemeEnum.Light),
                new SelectableItem((int) ThemeEnum.Dark, AppThemeHelper.GetThemeTitle(ThemeEnum.Dark), WidgetSettings.WidgetTheme == ThemeEnum.Dark),
                new SelectableItem((int) ThemeEnum.Manual, AppThemeHelper.GetThemeTitle(ThemeEnum.Manual), WidgetSettings.WidgetTheme == ThemeEnum.Manual),
            };
            if (WidgetDarkModeHelper.IsSystemSupportedDarkMode)
            {
                Items.Add(new SelectableItem((int)ThemeEnum.Auto, AppThemeHelper.GetThemeTitle(ThemeEnum.Auto), WidgetSettings.WidgetTheme == ThemeEnum.Auto));
            }

            // Runs after the optional Auto entry is added, so the first and last marks cover the
            // final list.
            UiListHelper.SetFirstAndLast(Items);
        }

        #endregion
    }
}
