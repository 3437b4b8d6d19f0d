/*
 * Shows the sleep list statistics settings as a reorderable list that can be switched on and off,
 * and stores every change through the injected settings repository. InitAsync reads all stored
 * entries on a worker thread, sorts them with enabled entries first and then by Order, wraps each
 * in an item view model and hands it this view model's commands. Toggling an entry, finishing a
 * drag or resetting to defaults first writes to the repository and then calls InitAsync again, so
 * Items is always rebuilt from stored data. Leaving the page flags SleepListPage so it reloads the
 * next time it appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Settings.ViewModels.Items;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Settings;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Infrastructure.Interfaces;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;
using GallaNix.Areas.SleepList.Views;

namespace GallaNix.Areas.Settings.ViewModels
{
    public sealed class SleepListSettingsViewModel : ViewModelBase
    {
        #region -- Overrides --

        /// <summary>
        /// Loads only on the first appearance, or when the navigation parameters contain the
        /// "NeedRefreshData" key; other returns to the page keep the current Items. IsInitCompleted
        /// is set only after loading finishes.
        /// </summary>
        public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            if (navigationParameters.ContainsKey("NeedRefreshData") || !IsInitCompleted)
            {
                ShowAnimation(true);
                await InitAsync();
                HideAnimation();

                IsInitCompleted = true;
            }
        }

        public override void OnDisappearing()
        {
            // Changes made here alter what SleepListPage shows, so that page receives the refresh
            // key on its next navigation.
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");

            base.OnDisappearing();
        }

        #endregion


        #region -- Public properties --

        private ObservableCollection<StatsSettingsItemViewModel> _items = new ObservableCollection<StatsSettingsItemViewModel>();
        public ObservableCollection<StatsSettingsItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Has no backing field: it reads and writes SleepListStatsSettings directly and raises the
        /// change itself so bindings update.
        /// </summary>
        public bool ShowSleepIndicators
        {
            get => SleepListStatsSettings.ShowSleepIndicators;
            set
            {
                SleepListStatsSettings.ShowSleepIndicators = value;
                OnPropertyChanged(nameof(ShowSleepIndicators));
            }
        }

        public bool ShowGreatNormIndicators
        {
            get => SleepListStatsSettings.ShowGreatNormIndicators;
            set
            {
                SleepListStatsSettings.ShowGreatNormIndicators = value;
                OnPropertyChanged(nameof(ShowGreatNormIndicators));
            }
        }

        #endregion


        #region -- Private helpers --

        /// <summary>
        /// The repository call runs on a worker thread, and the view models are built after the
        /// await. Items is replaced with a new collection instead of being edited in place.
        /// </summary>
        private async Task InitAsync()
        {
            var dbItems = await Task.Run(() => _repository.GetAll());

            var items = dbItems
                .OrderByDescending(x => x.IsEnabled)
                .ThenBy(x => x.Order)
                .Select(x => new StatsSettingsItemViewModel(x))
                .ToArray();

            foreach (var item in items)
            {
                // Each read of these private properties creates a new command, so every item gets
                // its own instance bound to the same handler.
                item.EnableDisableCommand = EnableDisableCommand;
                item.DropCommand = DropCommand;
                item.DropCompletedCommand = DropCompletedCommand;
                item.DragStartingCommand = DragStartingCommand;
            }

            // Only enabled items are given to SetFirstAndLast, so the first and last marks fall
            // within the enabled group.
            UiListHelper.SetFirstAndLast<StatsSettingsItemViewModel>(items.Where(x => x.IsEnabled).ToArray());
            Items = new ObservableCollection<StatsSettingsItemViewModel>(items);
        }

        #endregion


        #region -- Public helpers --

        /// <summary>
        /// Sets IsParentScrolledOrSwiped on every current item; ScrollEnded clears it again.
        /// </summary>
        public void ScrollStarted()
        {
            foreach (var item in Items)
            {
                item.IsParentScrolledOrSwiped = true;
            }
        }

        public void ScrollEnded()
        {
            foreach (var item in Items)
            {
                item.IsParentScrolledOrSwiped = false;
            }
        }

        #endregion


        #region -- ICommand implementation --

        public ICommand ResetAllSettingsCommand => new AsyncCommand(OnResetAllSettings);

        /// <summary>
        /// Ignored while InputTransparent is set. Clears all stored entries, writes the defaults
        /// and then reloads the list from storage.
        /// </summary>
        private async Task OnResetAllSettings()
        {
            if (InputTransparent)
            {
                return;
            }

            ShowAnimation(true);
            await Task.Run(() =>
            {
                _repository.Clear();
                _repository.CreateDefaultSettings();
            });

            await InitAsync();
            HideAnimation();
        }

        private async Task OnEnableDisable(StatsSettingsItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            ShowAnimation(true);

            var dbItem = item.InnerItem;
            // The flag is flipped on the stored model that the item wraps, before any sorting.
            dbItem.IsEnabled = !dbItem.IsEnabled;

            // Renumbers every entry by applying the same sort as InitAsync. Example: A(on, 0),
            // B(on, 1), C(off, 2). Turning C on sorts to A, C, B, which become orders 0, 1 and 2.
            var orderedItems = Items.Select(x => (SleepListSettingsDb)x.InnerItem)
                .OrderByDescending(x => x.IsEnabled)
                .ThenBy(x => x.Order)
                .ToArray();

            for (var c = 0; c < orderedItems.Length; c++)
            {
                orderedItems[c].Order = c;
            }

            await Task.Run(() => _repository.AddOrUpdate(orderedItems));

            await InitAsync();
            HideAnimation();
        }

        /// <summary>
        /// Remembers the item only if it allows dragging, for OnDrop to move later.
        /// </summary>
        private void OnDragStarting(IDraggableItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.CanDrag)
            {
                _draggedItem = item;
            }
        }

        /// <summary>
        /// Items is already in its on-screen order because OnDrop moved entries during the drag.
        /// Each position becomes that entry's Order, then all entries are saved and reloaded.
        /// </summary>
        private async Task OnDropCompleted()
        {
            if (InputTransparent)
            {
                return;
            }

            ShowAnimation(true);
            for (var c = 0; c < Items.Count; c++)
            {
                Items[c].InnerItem.Order = c;
            }

            await Task.Run(() =>
            {
                _repository.AddOrUpdate(Items.Select(x => (SleepListSettingsDb)x.InnerItem));
            });

            await InitAsync();
            HideAnimation();
        }

        /// <summary>
        /// Moves the remembered dragged item to the target's index inside Items, without saving.
        /// Saving happens in OnDropCompleted.
        /// </summary>
        private void OnDrop(IDraggableItem item)
        {
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            var dragged = Items.IndexOf(_draggedItem as StatsSettingsItemViewModel);
            var target = Items.IndexOf(item as StatsSettingsItemViewModel);

            Items.Move(dragged, target);
        }

        private IDraggableItem _draggedItem;

        private ICommand EnableDisableCommand => new AsyncCommand<StatsSettingsItemViewModel>(OnEnableDisable);

        private ICommand DragStartingCommand => new Command<IDraggableItem>(OnDragStarting);

        private ICommand DropCommand => new Command<IDraggableItem>(OnDrop);

        private ICommand DropCompletedCommand => new AsyncCommand(OnDropCompleted);

        #endregion


        #region -- Private fields --

        private readonly ISleepListSettingsRepository _repository;

        #endregion


        #region -- Constructors --

        public SleepListSettingsViewModel()
        {
            // Gets the repository from the container when the view model is constructed.
            _repository = FastContainer.Resolve<ISleepListSettingsRepository>();
        }

        #endregion
    }
}
