using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Builders;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Infrastructure.Interfaces;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;
using GallaNix.Areas.Additional.Views;
using GallaNix.Areas.Dialogs;
using GallaNix.Areas.Notifications.Views.Dialogs;
using GallaNix.Areas.SleepEditor.Views;
using GallaNix.Areas.SleepList.Infrastructure.Services;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepList.Views.Dialogs;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Infrastructure;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Microsoft.AppCenter.Crashes;
using Plugin.StoreReview;
using Rg.Plugins.Popup.Services;

namespace GallaNix.Areas.SleepList.ViewModels
{
    /// <summary>
    /// Screen model for one child's sleep and wake list on a single day, with the statistics
    /// footers that follow it. It registers itself in App.ViewModels, so the app keeps it alive and
    /// can call ForceRefresh and the timer hook on it. Handlers share the InputTransparent flag as
    /// a re-entry guard: a handler that finds it set returns at once and does nothing.
    /// </summary>
    public sealed class SleepListViewModel : ViewModelBase, ITimerUpdatable
    {
        #region Fields

        /// <summary>
        /// Navigation parameter keys read by the sleep editor page. The editor expects these exact
        /// strings.
        /// </summary>
        public const string DreamToEditKey = "DreamToEdit";
        public const string DreamDateKey = "DreamDateKey";

        private readonly ICacheService _cacheService;
        private readonly ISleepFacade _sleepFacade;
        private readonly ISleepListFacade _sleepListFacade;
        private readonly ISleepPlacesFacade _sleepPlacesFacade;
        private readonly ISleepNormsFacade _normsFacade;
        private readonly ITagsFacade _tagsFacade;
        private readonly IChildrenFacade _childrenFacade;
        private readonly IBillingFacade _billingFacade;
        private readonly IRewardedAdvFacade _rewardedAdvFacade;
        private readonly ISleepListSettingsRepository _sleepListSettingsRepository;

        #endregion

        #region Properties

        public ObservableCollection<object> SleepListItems
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Only reflects a change when OnPropertyChanged(nameof(HasItems)) is raised, which
        /// StartInitProcessAsync does after replacing the collection.
        /// </summary>
        public bool HasItems => SleepListItems.Any();

        public string SelectedChildName => _cacheService.SelectedChild.Name;

        /// <summary>
        /// The date never goes past today. A later value is clamped to DateTime.Today, so a
        /// tomorrow picked in the diagram shows today. Setting the same value raises no change
        /// events.
        /// </summary>
        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                if (_currentDate == value)
                {
                    return;
                }

                if (value <= DateTime.Today)
                {
                    _currentDate = value;
                }
                else
                {
                    _currentDate = DateTime.Today;
                }

                OnPropertyChanged(nameof(CurrentDate));
                // DatePickerHeader is computed from CurrentDate, so it has to be refreshed
                // together with it.
                OnPropertyChanged(nameof(DatePickerHeader));
            }
        }

        /// <summary>
        /// Builds a new two-line header on every read. Today and yesterday show a bold word over
        /// "dd MMMM". Any other day shows a bold "dd MMMM" over the weekday name. Both lines use
        /// the current culture's month and day names.
        /// </summary>
        public FormattedString DatePickerHeader
        {
            get
            {
                var header = new FormattedString();
                if (CurrentDate == DateTime.Today)
                {
                    header.Spans.Add(new SpanBuilder(LocalizedResources.Common_Today).WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                    header.Spans.Add(new SpanBuilder(Environment.NewLine).GetSpan());
                    header.Spans.Add(new SpanBuilder(CurrentDate.ToString("dd MMMM")).SetFontSize(FontSizes.BodyFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                }
                else if (CurrentDate == DateTime.Today.AddDays(-1))
                {
                    header.Spans.Add(new SpanBuilder(LocalizedResources.Common_Yesterday).WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                    header.Spans.Add(new SpanBuilder(Environment.NewLine).GetSpan());
                    header.Spans.Add(new SpanBuilder(CurrentDate.ToString("dd MMMM")).SetFontSize(FontSizes.BodyFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                }
                else
                {
                    header.Spans.Add(new SpanBuilder(CurrentDate.ToString("dd MMMM")).WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                    header.Spans.Add(new SpanBuilder(Environment.NewLine).GetSpan());
                    header.Spans.Add(new SpanBuilder(CurrentDate.ToString("dddd")).SetFontSize(FontSizes.BodyFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                }

                return header;
            }
        }

        /// <summary>
        /// Re-raised on every timer tick so the picker's upper bound moves forward after midnight.
        /// </summary>
        public DateTime MaximumDate => DateTime.Today;

        /// <summary>
        /// The start and stop button shows on today. On yesterday it shows only when a night sleep
        /// that has begun is still open, which lets a night that began before midnight be ended
        /// from the previous day's page.
        /// </summary>
        public bool IsFastButtonVisible
        {
            get
            {
                var fastButtonVisible = false;
                if (CurrentDate == DateTime.Today)
                {
                    fastButtonVisible = true;
                }
                else if (CurrentDate == DateTime.Today.AddDays(-1))
                {
                    // Future entries are excluded. They have no end time yet, but they are not
                    // running.
                    fastButtonVisible = SleepListItems.OfType<ISleep>().Any(x => x.TimeState != SleepState.Future && x.IsNight && x.EndTime == null);
                }

                return fastButtonVisible;
            }
        }

        /// <summary>
        /// Says "stop" when any entry that has begun has no end time, and "start" otherwise.
        /// OnStartStopSleep uses the same predicate, so the label and the action agree.
        /// </summary>
        public string FastActionHeader
        {
            get
            {
                if (SleepListItems.OfType<ISleep>().Any(x => x.TimeState != SleepState.Future && x.EndTime == null))
                {
                    return LocalizedResources.SleepList_StopSleep;
                }

                return LocalizedResources.SleepList_StartSleep;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Services come from the container, not from constructor arguments. The subscriptions are
        /// never removed here, so this instance receives diagram-date and timer messages for as
        /// long as the event aggregator holds it.
        /// </summary>
        public SleepListViewModel()
        {
            _cacheService = FastContainer.Resolve<ICacheService>();
            _sleepFacade = FastContainer.Resolve<ISleepFacade>();
            _sleepListFacade = FastContainer.Resolve<ISleepListFacade>();
            _sleepPlacesFacade = FastContainer.Resolve<ISleepPlacesFacade>();
            _normsFacade = FastContainer.Resolve<ISleepNormsFacade>();
            _tagsFacade = FastContainer.Resolve<ITagsFacade>();
            _childrenFacade = FastContainer.Resolve<IChildrenFacade>();
            _billingFacade = FastContainer.Resolve<IBillingFacade>();
            _rewardedAdvFacade = FastContainer.Resolve<IRewardedAdvFacade>();
            _sleepListSettingsRepository = FastContainer.Resolve<ISleepListSettingsRepository>();

            EventAggregator.Current.Subscribe<DateTime>(EventAggregatorKeys.SelectDateInDiagramKey, InSelectDateInDiagram);
            EventAggregator.Current.Subscribe(EventAggregatorKeys.TimerTickKey, OnTimerTick);

            // The Contains check keeps a second registration from adding a duplicate entry.
            if (Application.Current is App app && !app.ViewModels.Contains(this))
            {
                app.ViewModels.Add(this);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command getter returns a new AsyncCommand on every read. Re-entry is therefore
        /// blocked by InputTransparent, not by the command's own execution state.
        /// </summary>
        public ICommand NextDayCommand => new AsyncCommand(OnNextDay);

        public ICommand PreviousDayCommand => new AsyncCommand(OnPreviousDay);

        public ICommand AcceptSelectedDateCommand => new AsyncCommand(OnAcceptSelectedDate);

        private ICommand ShowItemMenuCommand => new AsyncCommand<object>(OnShowItemMenu);

        private ICommand AddSleepCommand => new AsyncCommand(OnAddSleep);

        private ICommand EditSleepCommand => new AsyncCommand<SleepItemDb>(OnEditSleep);

        private ICommand RemoveSleepCommand => new AsyncCommand<SleepItemViewModel>(OnRemoveSleep);

        public ICommand AddSleepToolbarCommand => new AsyncCommand(OnAddSleepToolbar);

        public ICommand StartStopSleepCommand => new AsyncCommand(OnStartStopSleep);

        public ICommand ShowChildrenDialogCommand => new AsyncCommand(OnShowChildrenDialog);

        private ICommand ChangeStatsModeCommand => new AsyncCommand<bool>(OnChangeStatsMode);

        private ICommand ShowEventsEditorCommand => new AsyncCommand<SleepItemViewModel>(OnShowEventsEditor);

        public ICommand GoToExcelReportCommand => new Command(OnGoToExcelReport);

        private ICommand CreateFastNotificationCommand => new AsyncCommand<IDurationItem>(OnCreateFastNotification);

        public ICommand GoToNotificationListCommand => new AsyncCommand(OnGoToNotificationList);

        private ICommand GoToSleepListStatsSettingsCommand => new AsyncCommand(OnGoToSleepListStatsSettings);

        private ICommand ShowCommentDialogCommand => new AsyncCommand<SleepItemViewModel>(OnShowCommentDialog);

        private ICommand ShowTagsDialogCommand => new AsyncCommand<SleepItemViewModel>(OnShowTagsDialog);

        #endregion

        #region Commands handlers

        /// <summary>
        /// Does nothing when already on today. Without this early return, the setter's clamp would
        /// still reload today for no reason.
        /// </summary>
        private async Task OnNextDay()
        {
            if (CurrentDate >= DateTime.Today)
            {
                return;
            }

            // Guards the AddDays overflow. AddDays(1) on DateTime.MaxValue throws
            // ArgumentOutOfRangeException.
            if (CurrentDate >= DateTime.MaxValue)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            CurrentDate = CurrentDate.AddDays(1);
            await StartInitProcessAsync();

            InputTransparent = false;
        }

        private async Task OnPreviousDay()
        {
            // Same overflow guard for AddDays(-1) on DateTime.MinValue.
            if (CurrentDate <= DateTime.MinValue)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            CurrentDate = CurrentDate.AddDays(-1);
            await StartInitProcessAsync();

            InputTransparent = false;
        }

        /// <summary>
        /// The picker has already written CurrentDate through the binding, so this only reloads the
        /// list for the new date.
        /// </summary>
        private async Task OnAcceptSelectedDate()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            await StartInitProcessAsync();

            InputTransparent = false;
        }

        /// <summary>
        /// Popups are closed before the guard check. A tap therefore dismisses an open sheet even
        /// while another handler is busy.
        /// </summary>
        private async Task OnShowItemMenu(object item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            if (item is SleepItemViewModel sleep)
            {
                await OnTapOnSleepAsync(sleep);
            }
            else if (Device.RuntimePlatform == Device.iOS && item is WakeItemViewModel wake)
            {
                await OnTapOnWakeAsync(wake);
            }
            else if (item is ISleepStatistic footer)
            {
                await OnTapOnStatsAsync(footer);
            }

            InputTransparent = false;
        }

        private async Task OnAddSleep()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            await PopupHelper.ClosePopupsAsync();

            // Pre-fills the editor time. On today it uses the exact current time. On a past day it
            // uses that day with the current hour and minute, seconds set to 0; for example, 14:37
            // now on a list for 3 March gives 3 March 14:37:00.
            var defaultDate = CurrentDate.Date == DateTime.Today
                ? DateTime.Now
                : new DateTime(
                    CurrentDate.Year,
                    CurrentDate.Month,
                    CurrentDate.Day,
                    DateTime.Now.Hour,
                    DateTime.Now.Minute,
                    0);

            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepEditorPage), DreamDateKey, defaultDate);
            await Shell.Current.GoToAsync(Routes.SleepEditorPage);

            InputTransparent = false;
        }

        private async Task OnEditSleep(SleepItemDb item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepEditorPage), DreamDateKey, CurrentDate);
            // The editor receives a clone, so edits that are cancelled leave the list's instance
            // unchanged.
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepEditorPage), DreamToEditKey, item.Clone());
            await Shell.Current.GoToAsync(Routes.SleepEditorPage);

            InputTransparent = false;
        }

        /// <summary>
        /// Before adding, looks for a started sleep that has no end: first on the current date,
        /// then on the day before, so an overnight sleep is still caught. If one is found, the user
        /// picks stop, edit or add instead of creating an overlapping sleep.
        /// </summary>
        private async Task OnAddSleepToolbar()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            var endNow = LocalizedResources.DreamsViewModel_StopNow;
            var edit = LocalizedResources.DreamsViewModel_EditNow;
            var add = LocalizedResources.DreamsViewModel_AddNow;

            var lastNotCompletedSleepToday = await Task.Run(() => _sleepFacade.GetSleepWithoutEnd(new SleepSearchCriteria()
            {
                Date = CurrentDate,
                ChildId = _cacheService.SelectedChild.Id,
                WithFuture = false
            }));

            if (lastNotCompletedSleepToday == null)
            {
                lastNotCompletedSleepToday = await Task.Run(() => _sleepFacade.GetSleepWithoutEnd(new SleepSearchCriteria()
                {
                    Date = CurrentDate.AddDays(-1),
                    ChildId = _cacheService.SelectedChild.Id,
                    WithFuture = false
                }));
            }

            // Future starts do not count, because they are planned entries rather than running
            // ones.
            if (lastNotCompletedSleepToday != null && lastNotCompletedSleepToday.StartTime <= DateTime.Now)
            {
                var warningMessage = $"{LocalizedResources.DreamsViewModel_Warning_1} {lastNotCompletedSleepToday.StartTime:dd MMMM}";

                var bottomSheetItems = new List<BottomSheetItemBase>
                {
                    new BottomSheetItemWithIcon(Icons.BottomSheetReleaseIcon, endNow)
                    {
                        Command = StartStopSleepCommand
                    },
                    new BottomSheetItemWithIcon(Icons.EditIcon, edit)
                    {
                        Command = EditSleepCommand,
                        CommandParameter = lastNotCompletedSleepToday
                    },
                    new BottomSheetItemWithIcon(Icons.PlusIcon, add)
                    {
                        Command = AddSleepCommand
                    }
                };
                await PopupHelper.ShowBottomSheetAsync(bottomSheetItems, warningMessage);

                // The flag is released before the sheet's commands can run. Each of those commands
                // checks InputTransparent itself and would otherwise be blocked.
                InputTransparent = false;
            }
            else
            {
                // Released before Execute for the same reason: OnAddSleep returns at once while
                // the flag is set.
                InputTransparent = false;
                AddSleepCommand.Execute(null);
            }
        }

        private async Task OnRemoveSleep(SleepItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            bool confirmation;
            // A future sleep has no end time, so its confirmation shows only the start. The null
            // fallback keeps string.Format from receiving a null argument.
            if (item.TimeState == SleepState.Future)
            {
                confirmation = await DisplayAlert(
                    LocalizedResources.Common_Remove,
                    string.Format(LocalizedResources.SleepList_RemoveSleep_Confirmation, item.StartTimeString ?? ""),
                    LocalizedResources.Yes,
                    LocalizedResources.No);
            }
            else
            {
                confirmation = await DisplayAlert(
                    LocalizedResources.Common_Remove,
                    string.Format(LocalizedResources.SleepList_RemoveSleep_Confirmation, $"{item.StartTimeString} - {item.EndTimeString}"),
                    LocalizedResources.Yes,
                    LocalizedResources.No);
            }

            if (confirmation)
            {
                // The sleep row is removed first, then its tag relations and sleep events by id.
                // None of these runs in a transaction, so a failure part-way leaves orphaned
                // relations or events behind.
                await Task.Run(() =>
                {
                    _sleepFacade.Remove(item.InnerItem);

                    var tagsForDreamRelations = _tagsFacade.GetRelationsForSleep(item.Id);
                    foreach (var tagsForDreamRelation in tagsForDreamRelations)
                    {
                        _tagsFacade.RemoveTagRelationById(tagsForDreamRelation.Id);
                    }
                    _sleepFacade.RemoveSleepEventsForSleep(item.Id);
                });

                // Marks the stats page stale so it reloads the next time it appears.
                NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
                await StartInitProcessAsync(true);
            }

            InputTransparent = false;
        }

        /// <summary>
        /// async void, because it is bound to a plain Command. Exceptions thrown here are not
        /// observed by any caller.
        /// </summary>
        private async void OnGoToExcelReport()
        {
            await PopupHelper.ClosePopupsAsync();
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            var dialog = new ExcelReportDialog();
            await PopupNavigation.Instance.PushAsync(dialog);

            InputTransparent = false;
        }

        private async Task OnStartStopSleep()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            // The same "running" predicate as FastActionHeader. Only a SleepItemViewModel exposes
            // the stored item, so any other ISleep that matches falls through to starting a new
            // sleep.
            if (SleepListItems.OfType<ISleep>().FirstOrDefault(x => x.TimeState != SleepState.Future && x.EndTime == null) is SleepItemViewModel sleep)
            {
                await StopSleepAsync(sleep.InnerItem);
            }
            else
            {
                await StartSleepAsync();
            }

            // Always reloads with animation, so the list and button label pick up the new start or
            // end time.
            await StartInitProcessAsync(true);

            InputTransparent = false;
        }

        private async Task OnShowChildrenDialog()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            var children = await Task.Run(() => _childrenFacade.GetAll());
            // The selector is skipped when there are fewer than two children.
            if (children.Length > 1)
            {
                var selectedChildName = await DisplayActionSheet(
                    LocalizedResources.Common_SelectChild,
                    LocalizedResources.Cancel,
                    null,
                    children.Select(x => x.Name).ToArray());

                // Cancel returns the cancel label, and a cancel or unchanged choice does nothing.
                // Children are matched by name, so when two share a name the first one is chosen.
                if (selectedChildName != SelectedChildName)
                {
                    var selectedChild = children.FirstOrDefault(x => x.Name == selectedChildName);
                    if (selectedChild != null)
                    {
                        await Task.Run(() => _childrenFacade.SelectChild(selectedChild));

                        OnPropertyChanged(nameof(SelectedChildName));

                        // Other pages hold data for the previous child and are told to reload.
                        NavigationHelper.AddNavigationParameterByPageType(typeof(MiscPage), "NeedRefreshData");
                        NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");

                        await StartInitProcessAsync();
                    }
                }
            }

            InputTransparent = false;
        }

        /// <summary>
        /// Switches the stats footers between single rows and paired tiles without reloading the
        /// sleep list. Returns early when the mode is unchanged, since rebuilding would then append
        /// a second set of footers.
        /// </summary>
        private async Task OnChangeStatsMode(bool showAsTiles)
        {
            if (SleepListItems == null)
            {
                return;
            }

            if (_cacheService.SelectedChild == null)
            {
                return;
            }

            if (SleepListStatsSettings.ShowStatsAsTiles == showAsTiles)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            IsAnimationVisible = true;

            SleepListStatsSettings.ShowStatsAsTiles = showAsTiles;
            // The header is removed and then rebuilt by InitStats, so only one header is ever
            // present.
            var statsHeader = SleepListItems.OfType<StatsHeaderItemViewModel>().FirstOrDefault();
            if (statsHeader != null)
            {
                SleepListItems.Remove(statsHeader);
            }

            // Removes the footers of the old layout. In row mode they sit in the list directly; in
            // tile mode they are wrapped in DoubleSleepStatisticContainer. Copying with ToArray
            // avoids modifying the collection while enumerating it.
            if (showAsTiles)
            {
                foreach (var item in SleepListItems.OfType<ISleepStatistic>().ToArray())
                {
                    SleepListItems.Remove(item);
                }
            }
            else
            {
                foreach (var item in SleepListItems.OfType<DoubleSleepStatisticContainer>().ToArray())
                {
                    SleepListItems.Remove(item);
                }
            }

            var currentProfile = _cacheService.SelectedChild;
            // InitStats reads the remaining sleep and wake items from SleepListItems to compute
            // footers for the new layout. SetFirstAndLast is not re-run here, unlike in a full
            // reload.
            var statsEnumerable = await Task.Run(() => InitStats(SleepListItems, AgeHelper.GetAgeInMonth(currentProfile.Birthday, CurrentDate)));
            SleepListItems.AddRange(statsEnumerable);

            InputTransparent = false;
            IsAnimationVisible = false;
        }

        private async Task OnShowEventsEditor(SleepItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            // Starts with a blank event bounded by the sleep's start and end times. The result is
            // saved in OnEventEditorDisappearing.
            var dialog = new EventEditorDialog(item.Id, new SleepFoodDb(), "", item.StartTime, item.EndTime);
            dialog.Disappearing += OnEventEditorDisappearing;
            await PopupNavigation.Instance.PushAsync(dialog);

            InputTransparent = false;
        }

        /// <summary>
        /// Item is a sleep or a wake row. The flag passed to the dialog is true for anything that
        /// is not a sleep. This handler does not use the InputTransparent guard.
        /// </summary>
        private async Task OnCreateFastNotification(IDurationItem item)
        {
            await PopupHelper.ClosePopupsAsync();

            var dialogView = new NotificationEditorDialogView(item is not ISleep);
            await PopupNavigation.Instance.PushAsync(dialogView);
        }

        private async Task OnGoToNotificationList()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.NotificationListPage);

            InputTransparent = false;
        }

        private async Task OnGoToSleepListStatsSettings()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.SleepListSettingsPage);

            InputTransparent = false;
        }

        private async Task OnShowCommentDialog(SleepItemViewModel sleep)
        {
            await PopupHelper.ClosePopupsAsync();
            if (sleep == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            var dialog = new CommentDialog(sleep.Id, sleep.Comment);
            dialog.Disappearing += OnCommentDialogDisappearing;
            await PopupNavigation.Instance.PushAsync(dialog);

            InputTransparent = false;
        }

        private async Task OnShowTagsDialog(SleepItemViewModel sleep)
        {
            await PopupHelper.ClosePopupsAsync();
            // Null Tags means tags were not initialised, because the tag setting is off, so the
            // dialog is not opened.
            if (sleep?.Tags == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            var dialog = new TagSelectionDialog(sleep.Id, sleep.Tags.Select(x => x.Id).ToArray());
            dialog.Disappearing += OnTagsDialogDisappearing;
            await PopupNavigation.Instance.PushAsync(dialog);

            InputTransparent = false;
        }

        /// <summary>
        /// Runs once per dialog: it unsubscribes itself to avoid leaking and firing again. On
        /// confirm, it replaces all of the sleep's tag relations with the selected set by deleting
        /// them and re-adding, so duplicates cannot build up.
        /// </summary>
        private async void OnTagsDialogDisappearing(object sender, EventArgs e)
        {
            var dialog = (TagSelectionDialog)sender;
            dialog.Disappearing -= OnTagsDialogDisappearing;
            var dialogViewModel = (TagSelectionDialogViewModel)dialog.BindingContext;
            if (dialogViewModel.IsConfirmed)
            {
                var relations = _tagsFacade.GetRelationsForSleep(dialogViewModel.SleepId);
                foreach (var relation in relations)
                {
                    _tagsFacade.RemoveTagRelationById(relation.Id);
                }

                foreach (var tagId in dialogViewModel.SelectedTagIds)
                {
                    var relation = new SleepToSleepTagRelationDb
                    {
                        SleepId = dialogViewModel.SleepId,
                        TagId = tagId
                    };
                    _tagsFacade.AddTagRelation(relation);
                }

                await StartInitProcessAsync();
            }
        }

        /// <summary>
        /// The comment dialog saves on its own. The list is reloaded whether the dialog was
        /// confirmed or not.
        /// </summary>
        private async void OnCommentDialogDisappearing(object sender, EventArgs e)
        {
            ((CommentDialog)sender).Disappearing -= OnCommentDialogDisappearing;
            await StartInitProcessAsync();
        }

        /// <summary>
        /// Combines the dialog's date with its hour and minute, with seconds set to 0; for example,
        /// date 5 May and time 07:45 give 5 May 07:45:00. The event belongs to the currently
        /// selected child.
        /// </summary>
        private async void OnEventEditorDisappearing(object sender, EventArgs e)
        {
            var dialog = (EventEditorDialog)sender;
            dialog.Disappearing -= OnEventEditorDisappearing;
            var dialogViewModel = (EventEditorDialogViewModel)dialog.BindingContext;
            if (dialogViewModel.IsConfirmed)
            {
                ShowAnimation(true);
                var newEvent = new SleepFoodDb
                {
                    StartDate = new DateTime(dialogViewModel.Date.Year, dialogViewModel.Date.Month, dialogViewModel.Date.Day, dialogViewModel.Time.Hours, dialogViewModel.Time.Minutes, 0),
                    SleepId = dialogViewModel.SleepId,
                    ChildId = _cacheService.SelectedChild.Id,
                    Comment = dialogViewModel.Comment,
                    Type = dialogViewModel.Type
                };

                await Task.Run(() => _sleepFacade.AddOrUpdateEvent(newEvent));
                await StartInitProcessAsync();
                HideAnimation();
            }
        }

        #endregion

        #region Methods

        private ObservableCollection<object> _items = new ObservableCollection<object>();
        private DateTime _currentDate = DateTime.Today;

        /// <summary>
        /// Diagram taps set the date, which is clamped to today. A date equal to the current one
        /// causes no reload.
        /// </summary>
        private async void InSelectDateInDiagram(DateTime date)
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            if (CurrentDate != date)
            {
                CurrentDate = date;

                await StartInitProcessAsync(withAnimation: true);
            }

            InputTransparent = false;
        }

        /// <summary>
        /// Public entry used from outside this page. The reload is marshalled to the main thread
        /// because the caller may be on a background thread. Errors are logged instead of rethrown,
        /// since nothing awaits an async void.
        /// </summary>
        public async void ForceRefresh()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            try
            {
                await MainThread.InvokeOnMainThreadAsync(() => StartInitProcessAsync());
            }
            catch (Exception ex)
            {
                Crashlytics.TrackError(ex);
            }
            finally
            {
                InputTransparent = false;
            }
        }

        public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            OnPropertyChanged(nameof(SelectedChildName));

            // A full reload runs the first time and whenever another screen passes
            // "NeedRefreshData". Otherwise the list already in memory is shown.
            if (!IsInitCompleted || navigationParameters.ContainsKey("NeedRefreshData"))
            {
                ShowAnimation(true);

                await StartInitProcessAsync();

                HideAnimation();
                IsInitCompleted = true;
            }

            // Raised on every appearance because the visibility depends on today's date, which may
            // have changed while the page was hidden.
            OnPropertyChanged(nameof(IsFastButtonVisible));

            try
            {
                // Asks for a store review only on the 10th, 50th and 100th app open. A failure is
                // only logged, so it never breaks appearance.
                switch (AppSettings.AppOpenedCount)
                {
                    case 10:
                    case 50:
                    case 100:
                        await CrossStoreReview.Current.RequestReview(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public override async void OnDisappearing()
        {
            await PopupHelper.ClosePopupsAsync();
        }

        #region Init

        /// <summary>
        /// Rebuilds the whole list in this order: sleeps and wakes first, then stats computed from
        /// them. Stats need the sleep rows already in tempItems. Does nothing when no child is
        /// selected.
        /// </summary>
        private async Task StartInitProcessAsync(bool withAnimation = false)
        {
            var currentProfile = _cacheService.SelectedChild;
            if (currentProfile == null)
            {
                return;
            }

            IsAnimationVisible = withAnimation;

            var tempItems = new List<object>();

            var sleepItems = await InitSleepAsync(currentProfile.Id);
            tempItems.AddRange(sleepItems);

            var statsEnumerable = await Task.Run(() => InitStats(tempItems, AgeHelper.GetAgeInMonth(currentProfile.Birthday, CurrentDate)));
            tempItems.AddRange(statsEnumerable);

            // First and last flags are set before the collection is created, so the bound rows
            // render their corners correctly on the first layout.
            tempItems.OfType<IUiListItem>().SetFirstAndLast();
            // The collection is replaced, not mutated, so the view rebinds once. Properties
            // derived from it are raised by hand just below.
            SleepListItems = new ObservableCollection<object>(tempItems);
            OnPropertyChanged(nameof(HasItems));
            OnPropertyChanged(nameof(FastActionHeader));
            OnPropertyChanged(nameof(IsFastButtonVisible));

            // Lets the toolbar icon reflect whether the day has any items.
            EventAggregator.Current.SendMessage(EventAggregatorKeys.UpdateToolbarIconOnDreamsView, SleepListItems.Any());
            IsAnimationVisible = false;
        }

        /// <summary>
        /// List order: future or planned entries at the top with edit and remove wired in, then the
        /// present ones, then past ones under a "last night" header. The header appears only when a
        /// past entry exists.
        /// </summary>
        private async Task<List<object>> InitSleepAsync(int childId)
        {
            var sleepItems = await Task.Run(() => _sleepFacade.GenerateSleepList(new SleepListCriteria() { Date = CurrentDate, ChildId = childId }));
            foreach (var sleep in sleepItems)
            {
                sleep.TapCommand = ShowItemMenuCommand;
            }

            // The value 15 is only a starting capacity for the list; it does not limit how many
            // entries it holds.
            var listItems = new List<object>(15);

            var futureSleeps = sleepItems.Where(x => x.TimeState == SleepState.Future);
            if (futureSleeps.Any())
            {
                foreach (var sleep in futureSleeps.OfType<SleepItemViewModel>())
                {
                    sleep.EditCommand = EditSleepCommand;
                    sleep.RemoveCommand = RemoveSleepCommand;
                }

                listItems.AddRange(futureSleeps);
            }

            var presentSleeps = sleepItems.Where(x => x.TimeState == SleepState.Present);
            listItems.AddRange(presentSleeps);

            var pastSleeps = sleepItems.Where(x => x.TimeState == SleepState.Past);
            if (pastSleeps.Any())
            {
                listItems.Add(new SleepListHeaderItemViewModel(LocalizedResources.SleepList_LastNightSleeps));
                listItems.AddRange(pastSleeps);
            }

            // Fills place, feeding events and tags for sleep rows only. Wake rows are left
            // untouched.
            await Task.Run(() => InitSleepPlacesTagsAndEvents(listItems.OfType<SleepItemViewModel>()));
            return listItems;
        }

        /// <summary>
        /// Runs on a background thread. Each setting is read per sleep, so every section is skipped
        /// entirely while its setting is off. Events and tag relations are queried once per sleep.
        /// </summary>
        private async Task InitSleepPlacesTagsAndEvents(IEnumerable<SleepItemViewModel> sleeps)
        {
            var places = await Task.Run(() => _sleepPlacesFacade.GetAll());
            var tags = await Task.Run(() => _tagsFacade.GetAll());

            foreach (var sleep in sleeps)
            {
                if (AppSettings.ShowSleepPlaces)
                {
                    if (sleep.Place.HasValue)
                    {
                        // Place stores a place id. An id with no matching place leaves the row
                        // without a place label.
                        var place = places.FirstOrDefault(x => x.Id == sleep.Place);
                        if (place != null)
                        {
                            sleep.InitSleepPlace(place.Header);
                        }
                    }
                }

                if (AppSettings.ShowSleepEvents)
                {
                    var foodsEvents = _sleepFacade.GetFoodsBySleep(sleep.Id);
                    sleep.InitFoods(foodsEvents);
                }

                if (AppSettings.ShowTags)
                {
                    var relations = _tagsFacade.GetRelationsForSleep(sleep.Id);
                    var relationsId = relations.Select(x => x.TagId);
                    var sleepTags = tags.Where(x => relationsId.Contains(x.Id)).OrderBy(x => x.Order).ToArray();
                    sleep.InitTags(sleepTags);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when every stats setting is disabled. The stats header is added
        /// only when at least one footer exists.
        /// </summary>
        private IEnumerable<object> InitStats(IReadOnlyCollection<object> tempItems, int ageInMonth)
        {
            var items = new List<object>();
            var allSleepListSettings = _sleepListSettingsRepository.GetAll();
            if (allSleepListSettings.Any(x => x.IsEnabled))
            {
                SleepNormDb norm = null;
                if (SleepListStatsSettings.ShowSleepIndicators)
                {
                    norm = _normsFacade.GetNormForDate(CurrentDate);
                }

                var footers = SleepListStatsHelper.GetFooterData(
                    sleeps: tempItems.OfType<IDurationItem>().ToArray(),
                    ageInMonth: ageInMonth,
                    currentNorm: norm,
                    withColorBadges: SleepListStatsSettings.ShowSleepIndicators,
                    settings: allSleepListSettings);

                foreach (var footer in footers)
                {
                    footer.Command = ShowItemMenuCommand;
                }

                if (footers.Any())
                {
                    items.Add(new StatsHeaderItemViewModel(LocalizedResources.Stats, ChangeStatsModeCommand, GoToSleepListStatsSettingsCommand));
                }

                if (SleepListStatsSettings.ShowStatsAsTiles)
                {
                    // In tile mode footers are paired two per container. With an odd count, the
                    // last pair's second slot is null; for example, 5 footers give 3 containers,
                    // the third being (footer 5, null).
                    for (var i = 0; i < footers.Count; i += 2)
                    {
                        var firstItem = footers.ElementAt(i);
                        var secondItem = footers.ElementAtOrDefault(i + 1);
                        items.Add(new DoubleSleepStatisticContainer(firstItem, secondItem));
                    }
                }
                else
                {
                    items.AddRange(footers);
                }
            }

            return items;
        }

        /// <summary>
        /// Builds the action sheet for a sleep. Edit and Remove are always present. Stop appears
        /// only for a running sleep on today's page. Events, notification, comment and tags appear
        /// only for sleeps that are not future entries, each behind its own setting or platform
        /// check.
        /// </summary>
        private async Task OnTapOnSleepAsync(SleepItemViewModel sleepItem)
        {
            if (sleepItem == null)
            {
                return;
            }

            var header = $"{LocalizedResources.Common_Sleep}: {sleepItem.StartTimeString}";
            if (!sleepItem.IsFuture)
            {
                if (sleepItem.EndTime.HasValue)
                {
                    header += $" - {sleepItem.EndTimeString}";
                }
            }
            else
            {
                header = $"{LocalizedResources.Common_Sleep}: {sleepItem.StartTimeString}";
            }

            var edit = LocalizedResources.Edit_Verb;
            var remove = LocalizedResources.Common_Remove;
            var stop = LocalizedResources.DreamsViewModel_StopNow;
            var addEvent = LocalizedResources.SleepEventsEditor_Add;

            var items = new List<BottomSheetItemBase>();
            items.Add(new BottomSheetItemWithIcon(Icons.EditIcon, edit)
            {
                Command = EditSleepCommand,
                CommandParameter = sleepItem.InnerItem,
            });
            if (!sleepItem.IsFuture)
            {
                // A running sleep shown on yesterday's page gets no Stop here; it is stopped
                // through the fast button instead.
                if (!sleepItem.EndTime.HasValue)
                {
                    if (CurrentDate.Date == DateTime.Today)
                    {
                        items.Add(new BottomSheetItemWithIcon(Icons.BottomSheetReleaseIcon, stop)
                        {
                            Command = StartStopSleepCommand
                        });
                    }
                }
            }
            items.Add(new BottomSheetItemWithIcon(Icons.DeleteIcon, remove, isDestructive: true)
            {
                Command = RemoveSleepCommand,
                CommandParameter = sleepItem
            });
            if (!sleepItem.IsFuture)
            {
                if (AppSettings.ShowSleepEvents)
                {
                    // Add-event is offered only while the sleep is still running.
                    if (!sleepItem.EndTime.HasValue)
                    {
                        items.Add(new BottomSheetItemWithIcon(Icons.EventIcon, addEvent)
                        {
                            IsSecondary = true,
                            Command = ShowEventsEditorCommand,
                            CommandParameter = sleepItem
                        });
                    }
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    items.Add(new BottomSheetItemWithIcon(Icons.AlarmIcon, LocalizedResources.NotificationList_AddNotification)
                    {
                        IsSecondary = true,
                        Command = CreateFastNotificationCommand,
                        CommandParameter = sleepItem
                    });
                }

                items.Add(new BottomSheetItemWithIcon(Icons.CommentIcon, LocalizedResources.Comment)
                {
                    IsSecondary = true,
                    Command = ShowCommentDialogCommand,
                    CommandParameter = sleepItem
                });

                if (AppSettings.ShowTags)
                {
                    items.Add(new BottomSheetItemWithIcon(Icons.TagsIcon, LocalizedResources.Tags)
                    {
                        IsSecondary = true,
                        Command = ShowTagsDialogCommand,
                        CommandParameter = sleepItem
                    });
                }
            }

            await PopupHelper.ShowBottomSheetAsync(items, header);
        }

        private async Task OnTapOnWakeAsync(WakeItemViewModel wake)
        {
            if (wake == null)
            {
                return;
            }

            // End shown as "*" while the wake period is still open.
            var header = $"{LocalizedResources.Wake}: {wake.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture)}";
            if (wake.EndTime.HasValue)
            {
                header += $" - {wake.EndTime.Value.ToString("HH:mm", CultureInfo.CurrentCulture)}";
            }
            else
            {
                header += " - *";
            }

            var items = new List<BottomSheetItemBase>
            {
                new BottomSheetItemWithIcon(Icons.AlarmIcon, LocalizedResources.NotificationList_AddNotification)
                {
                    Command = CreateFastNotificationCommand,
                    CommandParameter = wake
                }
            };

            await PopupHelper.ShowBottomSheetAsync(items, header);
        }

        /// <summary>
        /// Full stats mode computes the tapped footer type for the current day and, when they have
        /// entries, for the previous and next days, so the dialog can compare them. Otherwise it
        /// offers to buy or to watch an ad. This runs on the calling thread, with no Task.Run.
        /// </summary>
        private async Task OnTapOnStatsAsync(ISleepStatistic footer)
        {
            if (footer == null)
            {
                return;
            }

            if (App.IsRewardedAdsDisabled)
            {
                ISleepStatistic currentFooter;
                ISleepStatistic previousDayFooter = null;
                ISleepStatistic nextDayFooter = null;

                // The runtime type of the tapped footer selects which statistic to recompute for
                // each day.
                var type = footer.GetType();

                var currentProfile = _cacheService.SelectedChild;
                var childId = currentProfile.Id;
                var statsEnabled = SleepListStatsSettings.ShowSleepIndicators;
                var ageInMonth = AgeHelper.GetAgeInMonth(currentProfile.Birthday, CurrentDate);

                SleepNormDb norm = null;
                if (statsEnabled)
                {
                    norm = _normsFacade.GetNormForDate(CurrentDate);
                }
                currentFooter = SleepListStatsHelper.GetFooterData(
                    sleeps: _sleepFacade.GenerateSleepList(new SleepListCriteria() { Date = CurrentDate, ChildId = childId }),
                    requiredType: type,
                    ageInMonth: ageInMonth,
                    currentNorm: norm,
                    withColorBadges: statsEnabled);

                // Same range guards as the day navigation, to keep AddDays from overflowing.
                if (CurrentDate > DateTime.MinValue)
                {
                    var previousDate = CurrentDate.AddDays(-1);
                    var itemsOfPreviousDate = _sleepFacade.GenerateSleepList(new SleepListCriteria() { Date = previousDate, ChildId = childId });
                    if (itemsOfPreviousDate.Any())
                    {
                        SleepNormDb previousNorm = null;
                        if (statsEnabled)
                        {
                            previousNorm = _normsFacade.GetNormForDate(previousDate);
                        }
                        var ageOfPreviousDate = AgeHelper.GetAgeInMonth(currentProfile.Birthday, previousDate);
                        previousDayFooter = SleepListStatsHelper.GetFooterData(
                            sleeps: itemsOfPreviousDate,
                            requiredType: type,
                            ageInMonth: ageOfPreviousDate,
                            currentNorm: previousNorm,
                            withColorBadges: statsEnabled);
                    }
                }

                if (CurrentDate < DateTime.MaxValue)
                {
                    var nextDate = CurrentDate.AddDays(1);
                    var itemsOfNextDate = _sleepFacade.GenerateSleepList(new SleepListCriteria() { Date = nextDate, ChildId = childId });
                    if (itemsOfNextDate.Any())
                    {
                        SleepNormDb nextNorm = null;
                        if (statsEnabled)
                        {
                            nextNorm = _normsFacade.GetNormForDate(nextDate);
                        }
                        var ageOfNextDate = AgeHelper.GetAgeInMonth(currentProfile.Birthday, nextDate);
                        nextDayFooter = SleepListStatsHelper.GetFooterData(
                            sleeps: itemsOfNextDate,
                            requiredType: type,
                            ageInMonth: ageOfNextDate,
                            currentNorm: nextNorm,
                            withColorBadges: statsEnabled);
                    }
                }

                // No dialog is shown when the current day yields no footer of that type.
                if (currentFooter != null)
                {
                    var sleepListStatsInfoDialog = new SleepListStatsInfoDialog(currentFooter, previousDayFooter, nextDayFooter, CurrentDate);
                    await PopupNavigation.Instance.PushAsync(sleepListStatsInfoDialog);
                }
            }
            else
            {
                var sheetHeader = LocalizedResources.SleepList_ShowStats_Trial;
                var buySub = LocalizedResources.Common_BuyFullVersion;
                var watchAdv = LocalizedResources.Common_ShowAdvertisement;
                var answer = await DisplayActionSheet(sheetHeader, LocalizedResources.Cancel, null, buySub, watchAdv);
                if (answer == buySub)
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await PopupHelper.ShowErrorAsync(LocalizedResources.Error_NoNetwork);
                        return;
                    }

                    // The guard is set here without first checking it, because the caller
                    // OnShowItemMenu already holds it. Setting it to false afterwards releases
                    // that caller's hold early.
                    InputTransparent = true;
                    await Shell.Current.GoToAsync(Routes.BillingPage);
                    InputTransparent = false;
                }
                else if (answer == watchAdv)
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await PopupHelper.ShowErrorAsync(LocalizedResources.Error_NoNetwork);
                        return;
                    }

                    ShowAnimation(true);
                    // A one-shot subscription: the callback removes it again. Tapping twice before
                    // a result arrives subscribes twice.
                    EventAggregator.Current.Subscribe<bool>(EventAggregatorKeys.RewardedAdvResult, RewardedAdvCallback);
                    EventAggregator.Current.SendMessage(EventAggregatorKeys.ShowRewardedAdvKey);
                }
            }
        }

        /// <summary>
        /// Stores the reward only on success. The loading animation is hidden either way.
        /// </summary>
        private void RewardedAdvCallback(bool result)
        {
            EventAggregator.Current.Unsubscribe<bool>(EventAggregatorKeys.RewardedAdvResult);
            if (result)
            {
                _rewardedAdvFacade.SaveRewardedState();
            }
            HideAnimation();
        }

        /// <summary>
        /// Refreshes only on today or yesterday, since only those can contain a running sleep whose
        /// duration changes. Ticks that arrive while a handler is busy are dropped. MaximumDate is
        /// raised even when the tick is skipped.
        /// </summary>
        private async void OnTimerTick()
        {
            OnPropertyChanged(nameof(MaximumDate));

            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            try
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    if (CurrentDate == DateTime.Today || CurrentDate == DateTime.Today.AddDays(-1))
                    {
                        return StartInitProcessAsync();
                    }

                    return Task.CompletedTask;
                });
            }
            catch (Exception ex)
            {
                Crashlytics.TrackError(ex);
            }
            finally
            {
                InputTransparent = false;
            }
        }

        private async Task StartSleepAsync()
        {
            // Uses wall-clock local time. The night flag is decided once, at start.
            var newDream = new SleepItemDb
            {
                StartTime = DateTime.Now
            };
            var isNightTime = NightTimeHelper.IsNightTime();
            newDream.IsNight = isNightTime;
            var childId = _cacheService.SelectedChild.Id;
            newDream.ChildId = childId;

            await Task.Run(() =>
            {
                if (AppSettings.ShowSleepPlaces)
                {
                    var places = _sleepPlacesFacade.GetAll();
                    // Place falls back to the last place used for the same day or night kind. If
                    // there is none, it takes the first place, and stays null when no places
                    // exist.
                    newDream.Place = _sleepFacade.GetLastSleepPlace(isNightTime) ?? places.FirstOrDefault()?.Id;
                }
                _sleepFacade.AddOrUpdate(newDream);
            });

            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
        }

        /// <summary>
        /// Mutates the list's own SleepItemDb rather than a clone, then saves it.
        /// StartInitProcessAsync in the caller rebuilds the rows afterwards.
        /// </summary>
        private async Task StopSleepAsync(SleepItemDb item)
        {
            await PopupHelper.ClosePopupsAsync();

            item.EndTime = DateTime.Now;

            await Task.Run(() =>
            {
                _sleepFacade.AddOrUpdate(item);
            });

            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
        }

        #endregion

        #endregion
    }
}
