using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Core.Helpers;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;
using XamarinForms.Core.ViewModels;
using System.Collections.ObjectModel;

namespace GallaNix.Areas.Settings.ViewModels
{
    public sealed class AppearanceSettingsViewModel : ViewModelBase
    {
        #region -- Public overrides --

        /// <summary>
        /// Handlers are attached on every appearance and detached in OnDisappearing, so the two
        /// must stay paired or a returning page would get duplicate handlers.
        /// </summary>
        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            foreach (var item in Items)
            {
                item.PropertyChanged += OnThemePropertyChanged;
            }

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

        public AppearanceSettingsViewModel()
        {
            Items = new ObservableCollection<SelectableItem>
            {
                new SelectableItem((int) ThemeEnum.Light, AppThemeHelper.GetThemeTitle(ThemeEnum.Light), AppSettings.CurrentTheme == ThemeEnum.Light),
                new SelectableItem((int) ThemeEnum.Dark, AppThemeHelper.GetThemeTitle(ThemeEnum.Dark), AppSettings.CurrentTheme == ThemeEnum.Dark),
                new SelectableItem((int) ThemeEnum.Manual, AppThemeHelper.GetThemeTitle(ThemeEnum.Manual), AppSettings.CurrentTheme == ThemeEnum.Manual)
            };

            // Auto is offered only where the system supports dark mode, so the list holds three or
            // four items.
            if (DarkModeHelper.IsSystemSupportedDarkMode)
            {
                Items.Add(new SelectableItem((int) ThemeEnum.Auto, AppThemeHelper.GetThemeTitle(ThemeEnum.Auto), AppSettings.CurrentTheme == ThemeEnum.Auto));
            }
            
            UiListHelper.SetFirstAndLast(Items);
        }

        public ICommand SelectItemCommand => new Command<SelectableItem>(OnSelectItem);

        private void OnSelectItem(SelectableItem item)
        {
            // A null item is ignored. Setting IsSelected fires OnThemePropertyChanged, which
            // clears the others and saves the theme.
            if (item == null){

                return;
            }
                item.IsSelected = true;
        }

       
        public ObservableCollection<SelectableItem> Items { get; }

        public bool IsDarkModeIntervalVisible => AppSettings.CurrentTheme == ThemeEnum.Manual;

        public TimeSpan DarkModeStart
        {
            get => DarkModeHelper.DarkModeStart;
            set
            {
                DarkModeHelper.DarkModeStart = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DarkModeStartText));

                // Reapplied at once so a new Manual start time takes effect without leaving the
                // page.
                App.InitTheme();
            }
        }

        public FormattedString DarkModeStartText => StringHelper.GetSecondaryFormattedTime(DarkModeStart);

        public TimeSpan DarkModeEnd
        {
            get => DarkModeHelper.DarkModeEnd;
            set
            {
                DarkModeHelper.DarkModeEnd = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DarkModeEndText));

                App.InitTheme();
            }
        }

        public FormattedString DarkModeEndText => StringHelper.GetSecondaryFormattedTime(DarkModeEnd);

        #endregion
        

        #region -- Private helpers --

        /// <summary>
        /// Runs for any property change on an item, not only IsSelected. Handlers are detached
        /// first so that selection changes made by SetSelection do not re-enter this method, and
        /// reattached at the end.
        /// </summary>
        private void OnThemePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= OnThemePropertyChanged;
            }

            SelectableHelper.SetSelection(sender as ISelectable, Items, reset: false);

            if (sender is SelectableItem selectableItem)
            {
                // Item ids are the ThemeEnum values cast to int in the constructor, so the cast
                // back is exact.
                var newTheme = (ThemeEnum) selectableItem.Id;
                // Theme is reapplied only on an actual change, so reselecting the current theme
                // does nothing.
                if (AppSettings.CurrentTheme != newTheme)
                {
                    AppSettings.CurrentTheme = newTheme;
                    App.InitTheme();
                }
            }

            // Raised after every item change because the interval rows depend on the stored theme
            // being Manual.
            OnPropertyChanged(nameof(IsDarkModeIntervalVisible));
          

            foreach (var item in Items)
            {
                item.PropertyChanged += OnThemePropertyChanged;
            }
        }

        #endregion
    }
}
