using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Areas.SleepStats.Views.Dialogs;

using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;

using Rg.Plugins.Popup.Services;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

using Xamarin.Core.Infrastructure.Container;
using System.Linq;

using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Infrastructure.Interfaces;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;
// ReSharper disable PossibleMultipleEnumeration

namespace GallaNix.Areas.SleepStats.ViewModels
{
    /// <summary>
    /// Statistics screen state: which view is shown (0 locked, 1 summary, 2 diagram, 3 diagram with
    /// events, 4 month, 5 chart, 6 summary text), the active child and unlock flow.
    /// </summary>
    public sealed class SleepStatsViewModel : ViewModelBase, ITimerUpdatable
    {
        private readonly ISleepRepository _sleepRepository;
        private readonly ICacheService _cacheService;
        private readonly ISleepRelationsRepository _sleepRelationsRepository;
        private readonly ISleepFacade _sleepFacade;
        private readonly IChildrenFacade _childrenFacade;
        private readonly ISleepPlacesFacade _sleepPlacesFacade;
        private readonly IRewardedAdvFacade _rewardedAdvFacade;
        private readonly ITagsFacade _tagsFacade;

        private int _selectedStatsType;

        public SleepStatsViewModel()
        {
            _sleepRepository = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<ISleepRepository>();
            _cacheService = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<ICacheService>();
            _sleepRelationsRepository = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<ISleepRelationsRepository>();
            _childrenFacade = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<IChildrenFacade>();
            _sleepFacade = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<ISleepFacade>();
            _rewardedAdvFacade = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<IRewardedAdvFacade>();
            _sleepPlacesFacade = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<ISleepPlacesFacade>();
            _tagsFacade = Xamarin.Core.Infrastructure.Container.FastContainer.Resolve<ITagsFacade>();

            // Registers once with the app so the app can reach this instance, for example to force
            // a refresh; the check prevents duplicate entries.
            if (Xamarin.Forms.Application.Current is App app && app.ViewModels.Contains(this) == false)
            {
                app.ViewModels.Add(this);
            }
        }

        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            // Subscribed on appearing and removed on disappearing, so taps on diagram segments are
            // handled only while the page is visible.
            EventAggregator.Current.Subscribe<SleepDayDiagramSegment>(EventAggregatorKeys.SelectSegmentInDiagramKey,
                OnSelectSegmentInDiagram);

            // Runs on every appearance so a purchase or reward made elsewhere unlocks the views on
            // return.
            SetInitialVisualState();

            // First display, or an explicit refresh request from another page, triggers the
            // one-time setup and child name update.
            if (IsInitCompleted == false || navigationParameters.ContainsKey("NeedRefreshData"))
            {
                OnPropertyChanged(nameof(SelectedChildName));

                IsInitCompleted = true;

                if (navigationParameters.ContainsKey("NeedRefreshData"))
                {
                    // Controls reload their data only when another page asked for it, not on the
                    // first display.
                    NeedRefreshControlsEvent?.Invoke(this, EventArgs.Empty);
                }
            }

            // The Is...Active flags are computed from SelectedStatsType and raise no change events
            // themselves, so the bindings are notified here.
            RaiseIsActiveChanged();

            UpdateToolbarSettingsButton();

            return base.OnAppearingAsync(navigationParameters);
        }

        public override void OnDisappearing()
        {
            EventAggregator.Current.Unsubscribe<SleepDayDiagramSegment>(EventAggregatorKeys.SelectSegmentInDiagramKey);
        }

        public event EventHandler NeedRefreshControlsEvent;

        /// <summary>
        /// A new command is built on every read of the property.
        /// </summary>
        public ICommand ShowChildrenDialogCommand => new AsyncCommand(OnShowChildrenDialog);

        public ICommand ShowChangeModeMenuCommand => new AsyncCommand(OnShowChangeModeMenu);

        private ICommand ChangeModeCommand => new AsyncCommand<int>(OnChangeMode);

        public ICommand BuyCommand => new AsyncCommand(OnBuy);

        public ICommand ShowAdvCommand => new AsyncCommand(OnShowAdv);

        public ICommand GoToStatsSettingsCommand => new AsyncCommand(OnGoToStatsSettings);

        private async Task OnShowChildrenDialog()
        {
            // InputTransparent doubles as a reentrancy guard; a second tap while the dialog is
            // busy is ignored.
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            // Child data is loaded off the UI thread.
            var children = await Task.Run(() => _childrenFacade.GetAll());

            // With one child or none there is nothing to pick, so no sheet is shown.
            if (children.Length > 1)
            {
                var selectedChildName = await DisplayActionSheet(LocalizedResources.Common_SelectChild,
                    LocalizedResources.Cancel,
                    null,
                    children.Select(x => x.Name).ToArray());

                // Matched by name, so a cancel yields no child and nothing changes; with equal
                // names the first one wins.
                var selectedChild = children.FirstOrDefault(x => x.Name == selectedChildName);

                if (selectedChild != null)
                {
                    await Task.Run(() => { _childrenFacade.SelectChild(selectedChild); });

                    OnPropertyChanged(nameof(SelectedChildName));

                    // Other pages that show per-child data are told to reload the next time they
                    // appear.
                    NavigationHelper.AddNavigationParameterByPageType(typeof(Additional.Views.MiscPage), "NeedRefreshData");
                    NavigationHelper.AddNavigationParameterByPageType(typeof(SleepList.Views.SleepListPage), "NeedRefreshData");

                    InputTransparent = false;

                    NeedRefreshControlsEvent?.Invoke(this, EventArgs.Empty);
                }
            }

            // Reached on every path, so the guard is always released.
            InputTransparent = false;
        }

        private async Task OnShowChangeModeMenu()
        {
            // The mode menu is offered only when the views are unlocked; in the locked state the
            // tap does nothing.
            if (App.IsRewardedAdsDisabled)
            {
                await PopupHelper.ShowBottomSheetAsync(new List<BottomSheetItemBase>
                {
                    new BottomSheetItem(LocalizedResources.SleepStats_SegmentSummary)
                    {
                        // Each parameter is the SelectedStatsType value of that view, not its
                        // position in the menu.
                        Command = ChangeModeCommand,
                        CommandParameter = 1
                    },
                    new BottomSheetItem(LocalizedResources.SleepStats_SegmentSummaryText)
                    {
                        Command = ChangeModeCommand,
                        CommandParameter = 6
                    },
                    new BottomSheetItem(LocalizedResources.SleepStats_SegmentDiagram)
                    {
                        Command = ChangeModeCommand,
                        CommandParameter = 2
                    },
                    new BottomSheetItem(LocalizedResources.SleepStats_SegmentDiagramWithEvents)
                    {
                        Command = ChangeModeCommand,
                        CommandParameter = 3
                    },
                    new BottomSheetItem(LocalizedResources.SleepStats_DiagramMonth)
                    {
                        Command = ChangeModeCommand,
                        CommandParameter = 4
                    },
                    new BottomSheetItem(LocalizedResources.SleepStats_SegmentChart)
                    {
                        Command = ChangeModeCommand,
                        CommandParameter = 5
                    }
                }, LocalizedResources.SleepStats_SelectStatsTypeHeader);
            }
        }

        private async Task OnChangeMode(int index)
        {
            // The bottom sheet is closed before the view switches.
            await PopupHelper.ClosePopupsAsync();

            SelectedStatsType = index;
            RaiseIsActiveChanged();

            // Persisted so the same view is restored on the next visit.
            AppSettings.LastSelectedComparerScreen = SelectedStatsType;

            UpdateToolbarSettingsButton();
        }

        private async Task OnBuy()
        {
            if (InputTransparent)
            {
                return;
            }

            // Billing needs a connection; without one an error is shown and the guard is not
            // taken.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupHelper.ShowErrorAsync(Resources.LocalizedResources.Error_NoNetwork, "");

                return;
            }

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.BillingPage);
            InputTransparent = false;

            // Re-reads the unlock state after returning from billing.
            SetInitialVisualState();
        }

        private async Task OnShowAdv()
        {
            if (InputTransparent)
            {
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupHelper.ShowErrorAsync(Resources.LocalizedResources.Error_NoNetwork, "");

                return;
            }

            // The busy animation stays until the ad result arrives in RewardedAdvCallback.
            ShowAnimation();

            // Subscribed before the show request so the result message cannot arrive before the
            // handler exists.
            EventAggregator.Current.Subscribe<bool>(EventAggregatorKeys.RewardedAdvResult,
                RewardedAdvCallback);

            EventAggregator.Current.SendMessage(EventAggregatorKeys.ShowRewardedAdvKey);
        }

        private void RewardedAdvCallback(bool result)
        {
            // One-shot subscription: removed on the first result so later ads do not reach this
            // page.
            EventAggregator.Current.Unsubscribe<bool>(EventAggregatorKeys.RewardedAdvResult);

            if (result)
            {
                // Only a completed ad unlocks; a failed or skipped ad just restores the locked
                // state.
                _rewardedAdvFacade.SaveRewardedState();
            }

            SetInitialVisualState();

            HideAnimation();
        }

        private async Task OnGoToStatsSettings()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            // Only the chart, both summary views and the month view have settings pages; for the
            // other views the command does nothing.
            if (IsChartActive)
            {
                await Shell.Current.GoToAsync(Routes.SleepChartSettingsPage);
            }
            else if (IsWeekReviewActive || IsWeekReviewTextActive)
            {
                await Shell.Current.GoToAsync(Routes.SleepTableSettingsPage);
            }
            else if (IsMonthDiagramActive)
            {
                await Shell.Current.GoToAsync(Routes.RatioDiagramSettingsPage);
            }

            InputTransparent = false;
        }

        /// <summary>
        /// Reads the cached selected child.
        /// </summary>
        public string SelectedChildName => _cacheService.SelectedChild.Name;

        public int SelectedStatsType { get => _selectedStatsType; set => SetProperty(ref _selectedStatsType, value); }

        public string SelectedStatsName
        {
            get
            {
                // An empty name is returned for 0 and any value outside 1 to 6.
                var statsTypeName = "";
                switch (SelectedStatsType)
                {
                    case 1:
                        statsTypeName = LocalizedResources.SleepStats_SegmentSummary;
                        break;
                    case 2:
                        statsTypeName = LocalizedResources.SleepStats_SegmentDiagram;
                        break;
                    case 3:
                        statsTypeName = LocalizedResources.SleepStats_SegmentDiagramWithEvents;
                        break;
                    case 4:
                        statsTypeName = LocalizedResources.SleepStats_DiagramMonth;
                        break;
                    case 5:
                        statsTypeName = LocalizedResources.SleepStats_SegmentChart;
                        break;
                    case 6:
                        statsTypeName = LocalizedResources.SleepStats_SegmentSummaryText;
                        break;
                }

                return statsTypeName;
            }
        }

        public bool IsTrialActive => SelectedStatsType == 0;

        public bool IsWeekReviewActive => SelectedStatsType == 1;

        public bool IsDiagramActive => SelectedStatsType == 2;

        public bool IsDiagramWithEventsActive => SelectedStatsType == 3;

        public bool IsMonthDiagramActive => SelectedStatsType == 4;

        public bool IsChartActive => SelectedStatsType == 5;

        public bool IsWeekReviewTextActive => SelectedStatsType == 6;

        /// <summary>
        /// async void because it is an event handler; the request is dropped for a null segment
        /// after the popups are closed.
        /// </summary>
        private async void OnSelectSegmentInDiagram(SleepDayDiagramSegment segment)
        {
            await PopupHelper.ClosePopupsAsync();

            if (segment == null)
            {
                return;
            }

            if (segment is SleepDayDiagramSleep sleepSegment)
            {
                var sleep = await Task.Run(() => _sleepRepository.GetById(sleepSegment.Id));

                // A sleep removed since the diagram was drawn shows nothing.
                if (sleep != null)
                {
                    var allPlaces = await Task.Run(() => _sleepPlacesFacade.GetAll());
                    var place = allPlaces.FirstOrDefault(x => x.Id == sleep.Place);

                    // These lookups run on the calling thread, unlike the others.
                    var foods = _sleepFacade.GetFoodsBySleep(sleep.Id);

                    var relations = _sleepRelationsRepository.GetRelationsForSleep(sleep.Id);

                    var allTags = await Task.Run(() => _tagsFacade.GetAll());
                    // Only tags linked to this sleep, ordered by type, then longer headers first.
                    var tags = allTags.Where(x => relations.Any(tr => tr.TagId == x.Id))
                        .OrderByDescending(x => x.Type)
                        .ThenByDescending(x => x.Header.Length);

                    var sleepDiagramSleepInfoDialog = new SleepDiagramSleepInfoDialog(sleep,
                        place,
                        foods,
                        tags);

                    await PopupNavigation.Instance.PushAsync(sleepDiagramSleepInfoDialog);
                }
            }
            else if (segment is SleepDayDiagramWake wakeSegment)
            {
                var sleepDiagramWakeInfoDialog = new SleepDiagramWakeInfoDialog(wakeSegment);

                await PopupNavigation.Instance.PushAsync(sleepDiagramWakeInfoDialog);
            }
        }

        private void SetInitialVisualState()
        {
            // When unlocked, the last chosen view is restored, and a stored 0 maps to the summary
            // view; otherwise the locked state 0 is forced.
            if (App.IsRewardedAdsDisabled)
            {
                SelectedStatsType = AppSettings.LastSelectedComparerScreen == 0
                    ? 1
                    : AppSettings.LastSelectedComparerScreen;
            }
            else
            {
                SelectedStatsType = 0;
            }
        }

        private void RaiseIsActiveChanged()
        {
            OnPropertyChanged(nameof(IsTrialActive));
            OnPropertyChanged(nameof(IsWeekReviewActive));
            OnPropertyChanged(nameof(IsDiagramActive));
            OnPropertyChanged(nameof(IsDiagramWithEventsActive));
            OnPropertyChanged(nameof(IsMonthDiagramActive));
            OnPropertyChanged(nameof(IsChartActive));
            OnPropertyChanged(nameof(IsWeekReviewTextActive));
        }

        private void UpdateToolbarSettingsButton()
        {
            // The toolbar settings button is shown only for views that have a settings page,
            // matching OnGoToStatsSettings.
            var isVisible = IsChartActive || IsWeekReviewActive || IsWeekReviewTextActive || IsMonthDiagramActive;
            EventAggregator.Current.SendMessage(EventAggregatorKeys.SleepStatsToolbarUpdateKey, isVisible);
        }

        /// <summary>
        /// Can be called from a non-UI thread; the event is marshalled to the main thread and
        /// errors are reported instead of thrown.
        /// </summary>
        public void ForceRefresh()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    NeedRefreshControlsEvent?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                Crashlytics.TrackError(e);
            }
        }
    }
}
