/*
 * Lets the user reorder and enable or disable the short review stats items, which are stored in a
 * repository. The list loads on first appearing or when NeedRefreshData arrives. Each loaded item
 * is handed this view model's commands. A drag records the dragged item on start and moves it in
 * the collection on each drop. When the drop completes, the current positions are written as Order
 * and saved. Enable, disable and reset each save, then reload the list from the repository.
 * Leaving the page always queues a refresh for SleepStatsPage.
 */
using GallaNix.Areas.Settings.ViewModels.Items;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using XamarinForms.Core.Infrastructure.Interfaces;
using Xamarin.Essentials;
using XamarinForms.Core.Infrastructure.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using XamarinForms.Core.ViewModels;
using Xamarin.Forms;


namespace GallaNix.Areas.Settings.ViewModels
{
	public sealed class ShortReviewStatsSettingsViewModel : ViewModelBase
	{
		#region Fields
		private ObservableCollection<StatsSettingsItemViewModel> _items = new ObservableCollection<StatsSettingsItemViewModel>();

		private IDraggableItem _draggedItem;

		private readonly IShortReviewSettingsRepository _repository;
		#endregion
		
		#region Public methods
		/// <summary>
		/// Loading happens when the page is first shown or a refresh is requested; IsInitCompleted
		/// is set only after the load, so later plain appearings keep the current list.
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
			// Queued unconditionally, since this page does not track whether anything changed.
			NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
			
			base.OnDisappearing();
		}

		public ShortReviewStatsSettingsViewModel()
		{
			_repository = FastContainer.Resolve<IShortReviewSettingsRepository>();
		}
		#endregion


		#region Commands
		/// <summary>
		/// These commands are private and reach the view only through the items, which receive them
		/// in InitAsync.
		/// </summary>
		private ICommand DragStartingCommand => new Command<IDraggableItem>(OnDragStarting);

		private ICommand DropCompletedCommand => new AsyncCommand(OnDropCompleted);

		private ICommand DropCommand => new Command<IDraggableItem>(OnDrop);
		
		private ICommand EnableDisableCommand => new AsyncCommand<StatsSettingsItemViewModel>(OnEnableDisable);

		public ICommand ResetAllSettingsCommand => new AsyncCommand(OnResetAllSettings);
		#endregion


		#region Methods
		private void OnDragStarting(IDraggableItem item)
		{
			if (item == null)
			{
				return;
			}

			// Items that cannot be dragged leave _draggedItem unchanged.
			if (item.CanDrag)
			{
				_draggedItem = item;
			}
		}

		private async Task OnDropCompleted()
		{
			if (InputTransparent)
			{
				return;
			}

			ShowAnimation(true);

			// Each item's Order becomes its current position, e.g. after dragging the third of
			// three items to the top, it gets 0 and the other two get 1 and 2.
			for (var i = 0; i < Items.Count; i++)
			{
				Items[i].InnerItem.Order = i;
			}

			await Task.Run(() => { _repository.AddOrUpdate(Items.Select(x => (ShortReviewSettingsDb)x.InnerItem)); });

			// Reloading re-sorts enabled items first and rebuilds Items from the saved data.
			await InitAsync();

			HideAnimation();
		}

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

			var index1 = Items.IndexOf(_draggedItem as StatsSettingsItemViewModel);
			var index2 = Items.IndexOf(item as StatsSettingsItemViewModel);
			// ObservableCollection.Move shifts the items in between, e.g. moving from index 3 to 1
			// pushes the items at 1 and 2 down to 2 and 3.
			Items.Move(index1, index2);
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

			var innerItem = item.InnerItem;
			// The flag is flipped before sorting so the item moves into its new group.
			innerItem.IsEnabled = !innerItem.IsEnabled;

			// Enabled items come first, each group keeps its relative order, and the result is
			// renumbered from 0. For example, with A(0, on), B(1, on), C(2, off), turning A off
			// gives B=0, A=1, C=2.
			var orderedItems = Items.Select(x => (ShortReviewSettingsDb)x.InnerItem)
				.OrderByDescending(x => x.IsEnabled)
				.ThenBy(x => x.Order)
				.ToArray();

			for (var i = 0; i < orderedItems.Length; i++)
			{
				orderedItems[i].Order = i;
			}

			await Task.Run(() => { _repository.AddOrUpdate(orderedItems); });

			await InitAsync();

			HideAnimation();
		}

		private async Task OnResetAllSettings()
		{
			if (InputTransparent)
			{
				return;
			}
			
			ShowAnimation(true);

			await Task.Run(() =>
			{
				// Clear runs before CreateDefaultSettings, so the repository ends up holding only
				// the defaults.
				_repository.Clear();
				_repository.CreateDefaultSettings();
			});

			await InitAsync();

			HideAnimation();
		}
		#endregion


		#region Properties
		public ObservableCollection<StatsSettingsItemViewModel> Items
		{
			get => _items;

			private set => SetProperty(ref _items, value);
		}

		public bool IsWeekStatsVisible
		{
			get => Infrastructure.Settings.SleepTableStatsSettings.IsWeekStatsVisible;

			set
			{
				Infrastructure.Settings.SleepTableStatsSettings.IsWeekStatsVisible = value;
				OnPropertyChanged(nameof(IsWeekStatsVisible));
			}
		}

		public bool ShowSleepIndicatorsOnStats
		{
			get => Infrastructure.Settings.SleepTableStatsSettings.ShowSleepIndicatorsOnStats;

			set
			{
				Infrastructure.Settings.SleepTableStatsSettings.ShowSleepIndicatorsOnStats = value;
				OnPropertyChanged(nameof(ShowSleepIndicatorsOnStats));
			}
		}
		#endregion

		#region Private methods
		private async Task InitAsync()
		{
			// Uses the same enabled-first, then Order, sort as OnEnableDisable, so the displayed
			// list matches the saved numbering.
			var daysForSleep = (await Task.Run(() => _repository.GetAll()))
				.OrderByDescending(x => x.IsEnabled)
				.ThenBy(x => x.Order)
				.Select(x => new StatsSettingsItemViewModel(x))
				.ToArray();

			foreach (var item in daysForSleep)
			{
				item.EnableDisableCommand = EnableDisableCommand;
				item.DropCommand = DropCommand;
				item.DropCompletedCommand = DropCompletedCommand;
				item.DragStartingCommand = DragStartingCommand;
			}

			// SetFirstAndLast runs on the enabled subset only; disabled items are not passed to
			// it.
			daysForSleep.Where(x => x.IsEnabled).ToArray().SetFirstAndLast();

			// A new collection replaces the old one through SetProperty, so the bound list is
			// notified of the swap.
			Items = new ObservableCollection<StatsSettingsItemViewModel>(daysForSleep);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Sets IsParentScrolledOrSwiped on every current item; ScrollEnded clears it on the same
		/// set.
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
	}
}
