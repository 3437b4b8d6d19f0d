/*
 * Shows two language choices, en-US and ru-RU, and saves the one the user picks. Each item starts
 * selected when its culture name contains both stored settings parts. Picking an item through the
 * command marks it selected and shows a warning alert. A property change on any item then clears
 * the other selections, stores the new language and country, and calls App.SetLanguage. Items are
 * listened to only between appearing and disappearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Backup.ViewModels.Items;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Core.Interfaces;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Settings.ViewModels
{
    public sealed class LanguageSettingsViewModel : ViewModelBase
    {
        private ObservableCollection<LanguageSettingsItemViewModel> _items;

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

        public LanguageSettingsViewModel()
        {
            Items = new ObservableCollection<LanguageSettingsItemViewModel>();

            var english = new CultureInfo("en-US");
            // The first argument is the item's position, and the third is whether it starts
            // selected.
            Items.Add(new LanguageSettingsItemViewModel(0, english, IsSelected(english)));

            var russian = new CultureInfo("ru-RU");
            Items.Add(new LanguageSettingsItemViewModel(1, russian, IsSelected(russian)));

            UiListHelper.SetFirstAndLast(Items);
        }

        public ICommand SelectItemCommand
        {
            // A new command object is built on every read of this property.
            get { return new AsyncCommand<LanguageSettingsItemViewModel>(OnSelectItem); }
        }

        private async Task OnSelectItem(LanguageSettingsItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // Picking the language that is already selected does nothing and shows no alert.
            if (item.IsSelected)
            {
                return;
            }

            item.IsSelected = true;
            await DisplayAlert(LocalizedResources.Warning, LocalizedResources.Settings_Language_Warning, LocalizedResources.Ok);
        }

        public ObservableCollection<LanguageSettingsItemViewModel> Items
        {
            get { return _items; }
            private set { SetProperty(ref _items, value); }
        }

        private void OnThemePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Handlers are removed first so that clearing the other items' selection does not
            // re-enter this method, and are added again at the end.
            foreach (var item in Items)
            {
                item.PropertyChanged -= OnThemePropertyChanged;
            }

            // This runs for any property change on any item, not only a selection change.
            SelectableHelper.SetSelection(sender as ISelectable, Items, false);

            if (sender is LanguageSettingsItemViewModel selectedItem)
            {
                var culture = selectedItem.Culture;
                // The name is split by position, so "ru-RU" gives language "ru" and country "RU".
                LanguageSettings.SelectedLanguage = culture.Name.Substring(0, 2);
                LanguageSettings.SelectedCountry = culture.Name.Substring(3, 2);

                App.SetLanguage();
            }

            foreach (var item in Items)
            {
                item.PropertyChanged += OnThemePropertyChanged;
            }
        }

        private static bool IsSelected(CultureInfo culture)
        {
            // This is a substring test, so for "en-US" both stored parts must occur somewhere in
            // that name.
            return culture.Name.Contains(LanguageSettings.SelectedCountry) && culture.Name.Contains(LanguageSettings.SelectedLanguage);
        }
    }
}
