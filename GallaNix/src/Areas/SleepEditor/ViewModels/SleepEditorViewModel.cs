/*
 * Backs the page that creates or edits one child's sleep: start and end date and time, night flag,
 * comment, place, tags and attached events. On the first appearance OnNewNavigationAsync fills
 * private fields from the navigation parameters and the repositories, then raises change
 * notifications in one batch. IsInitCompleted is set only after that, and it switches on the end
 * time and end date auto-filling in the setters. Tag, place and event changes are held in memory
 * through popups and item view models, and each event carries an ItemType of Added, Edited or
 * Removed. OnSave runs ValidateSleep, writes the sleep, rebuilds its tag relations and applies
 * pending event changes, then flags the list and stats pages for refresh and closes.
 * OnAppearingAsync and OnDisappearing attach and detach the place handlers and the
 * event-aggregator subscriptions in pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Dialogs;
using GallaNix.Areas.SleepEditor.Models;
using GallaNix.Areas.SleepEditor.ViewModels.Items;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Controls.Tabs;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;
using ISelectable = Xamarin.Core.Interfaces.ISelectable;

namespace GallaNix.Areas.SleepEditor.ViewModels
{
    public sealed class SleepEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs the one-time load on the first appearance. Any EndTime or EndDate setter call made
        /// while loading returns before deriving the other half, because IsInitCompleted is still
        /// false. Later appearances re-attach the place handlers that OnDisappearing removed.
        /// </summary>
        public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            if (!IsInitCompleted)
            {
                await OnNewNavigationAsync(navigationParameters);
                // Set only after loading completes, so if loading throws, the flag stays false and
                // the next appearance runs the load again.
                IsInitCompleted = true;
            }
            else
            {
                foreach (var sleepPlaceItemViewModel in SleepPlaces)
                {
                    sleepPlaceItemViewModel.PropertyChanged += OnSleepPlacePropertyChanged;
                }
            }

            // Subscribed on every appearance because OnDisappearing unsubscribes both keys.
            // New-item results go to AddFoodFromDialog and edit results go to EditFoodFromDialog.
            EventAggregator.Current.Subscribe<EventDialogResult>(
                EventAggregatorKeys.SleepEditorFoodNewItem,
                AddFoodFromDialog);
            EventAggregator.Current.Subscribe<EventDialogResult>(
                EventAggregatorKeys.SleepEditorFoodEditItem,
                EditFoodFromDialog);
        }

        /// <summary>
        /// Handlers are detached here so that place items and aggregator keys no longer call into
        /// this page once it is hidden. OnAppearingAsync re-adds them; on the first appearance
        /// InitPlacesAsync adds the place handlers.
        /// </summary>
        public override void OnDisappearing()
        {
            foreach (var sleepPlaceItemViewModel in SleepPlaces)
            {
                sleepPlaceItemViewModel.PropertyChanged -= OnSleepPlacePropertyChanged;
            }

            EventAggregator.Current.Unsubscribe<EventDialogResult>(EventAggregatorKeys.SleepEditorFoodNewItem);
            EventAggregator.Current.Unsubscribe<EventDialogResult>(EventAggregatorKeys.SleepEditorFoodEditItem);

            base.OnDisappearing();
        }

        /// <summary>
        /// Date and time passed in under DreamDateKey. A new sleep starts at it, and every event
        /// item is built with it. If the key is absent, the field keeps DateTime's default value.
        /// </summary>
        private DateTime _currentDate;
        /// <summary>
        /// Id of the sleep being edited, or 0 for a new one. It selects the insert or update paths
        /// and decides which tag relations and events are loaded or removed.
        /// </summary>
        private int _sleepId;
        /// <summary>
        /// Place stored on the edited sleep, or for a new sleep the value from GetLastSleepPlace.
        /// It is used to preselect a place and is kept on save when places are hidden.
        /// </summary>
        private int? _placeId;
        private readonly ISleepFacade _sleepFacade;
        private readonly ISleepRepository _repository;
        private readonly ISleepRelationsRepository _sleepRelationsRepository;
        private readonly ICacheService _cacheService;
        private readonly ITagsFacade _tagsFacade;
        private readonly ISleepPlacesFacade _sleepPlacesFacade;
        /// <summary>
        /// True only inside OnResetEndTime, so the EndTime and EndDate setters do not fill the
        /// other half back in while both are being cleared.
        /// </summary>
        private bool _isResetting;
        private int _selectedSegment;
        private ObservableCollection<SleepPlaceItemViewModel> _sleepPlaces = new();
        private ObservableCollection<SleepTagItemViewModel> _selectedTags = new();
        private TimeSpan _startTime;
        private DateTime _startDate;
        private TimeSpan? _endTime;
        private DateTime? _endDate;
        private bool _isNight;
        private string _comment;
        private string _pageTitle;

        /// <summary>
        /// Services come from FastContainer rather than constructor parameters. Segments and Tabs
        /// are built from the same list, so their indices agree: 0 is the sleep page, 1 the comment
        /// page and 2 the events page.
        /// </summary>
        public SleepEditorViewModel()
        {
            _sleepFacade = FastContainer.Resolve<ISleepFacade>();
            _tagsFacade = FastContainer.Resolve<ITagsFacade>();
            _sleepPlacesFacade = FastContainer.Resolve<ISleepPlacesFacade>();
            _repository = FastContainer.Resolve<ISleepRepository>();
            _sleepRelationsRepository = FastContainer.Resolve<ISleepRelationsRepository>();
            _cacheService = FastContainer.Resolve<ICacheService>();

            var segmentsList = new List<string>(3)
                                   {
                                       LocalizedResources.SleepEditor_Segment_Sleep, LocalizedResources.Comment
                                   };
            // Without this entry only two options exist, so index 2, which IsFoodSegmentVisible
            // checks for, is not offered by the control.
            if (AppSettings.ShowSleepEvents)
            {
                segmentsList.Add(LocalizedResources.Events);
            }

            Segments = new ObservableCollection<SegmentedControlOption>(
                segmentsList.Select(x => new SegmentedControlOption(x)));
            Tabs = new ObservableCollection<TabOption>(segmentsList.Select(x => new TabOption(x)));
            // SleepPlaces and SelectedTags are later replaced as whole collections, while Events
            // has no setter and is cleared and refilled in place.
            SleepPlaces = new ObservableCollection<SleepPlaceItemViewModel>();
            SelectedTags = new ObservableCollection<SleepTagItemViewModel>();
            Events = new ObservableCollection<SleepEventItemViewModel>();
        }


        /// <summary>
        /// Команда удаления сна
        /// </summary>
        public ICommand RemoveSleepCommand => new AsyncCommand(OnRemoveSleep);

        /// <summary>
        /// Команда сохранения
        /// </summary>
        public AsyncCommand SaveCommand => new(OnSave);

        /// <summary>
        /// Команда добавления места для сна
        /// </summary>
        public ICommand AddSleepPlaceCommand => new AsyncCommand(OnAddSleepPlace);

        /// <summary>
        /// Команда добавления метки
        /// </summary>
        public ICommand AddTagCommand => new AsyncCommand(OnAddTag);

        /// <summary>
        /// Each getter call builds a new command instance. This one is handed to every
        /// SleepTagItemViewModel so a tag can remove itself from SelectedTags.
        /// </summary>
        private ICommand DeleteTagCommand => new Command<SleepTagItemViewModel>(OnDeleteTag);

        /// <summary>
        /// Команда открытия диалога с метками
        /// </summary>
        public ICommand ShowTagsDialogCommand => new AsyncCommand(OnShowTagsDialog);

        /// <summary>
        /// Команда сброса времени конца сна
        /// </summary>
        public ICommand ResetEndTimeCommand => new Command(OnResetEndTime);

        /// <summary>
        /// Команда установки времени конца сна на текущее
        /// </summary>
        public ICommand SetEndTimeToNowCommand => new Command(OnSetEndTimeToNow);

        /// <summary>
        /// Доступные пункты таб-меню
        /// </summary>
        public ObservableCollection<SegmentedControlOption> Segments { get; }

        /// <summary>
        /// Доступные пункты (закладки) таб-меню
        /// </summary>
        public ObservableCollection<TabOption> Tabs { get; }

        /// <summary>
        /// Команда добавления события
        /// </summary>
        public ICommand AddEventCommand => new AsyncCommand(OnAddEvent);

        /// <summary>
        /// Passed to each SleepEventItemViewModel. The bottom sheet it opens binds EditEventCommand
        /// and RemoveEventCommand to the tapped item.
        /// </summary>
        private ICommand ShowEventMenuCommand => new AsyncCommand<SleepEventItemViewModel>(OnShowEventMenu);

        private ICommand EditEventCommand => new AsyncCommand<SleepEventItemViewModel>(OnEditEvent);

        private ICommand RemoveEventCommand => new AsyncCommand<SleepEventItemViewModel>(OnRemoveEvent);

        /// <summary>
        /// Текущее выбранное меню
        /// </summary>
        public int SelectedSegment
        {
            get => _selectedSegment;
            // The three visibility flags depend only on the index, so every change re-raises all
            // of them.
            set
            {
                SetProperty(ref _selectedSegment, value);

                OnPropertyChanged(nameof(IsCommonSegmentVisible));
                OnPropertyChanged(nameof(IsCommentSegmentVisible));
                OnPropertyChanged(nameof(IsFoodSegmentVisible));
            }
        }

        /// <summary>
        /// Видимость основного меню
        /// </summary>
        public bool IsCommonSegmentVisible => SelectedSegment == 0;

        /// <summary>
        /// Видимость меню с комментарием
        /// </summary>
        public bool IsCommentSegmentVisible => SelectedSegment == 1;

        /// <summary>
        /// Видимость меню с едой
        /// </summary>
        public bool IsFoodSegmentVisible => SelectedSegment == 2;

        /// <summary>
        /// Время начала сна
        /// </summary>
        public TimeSpan StartTime
        {
            get => _startTime;
            // Changing the start does not move an end that is already chosen. Only DefaultEndTime
            // and the display string are refreshed.
            set
            {
                SetProperty(ref _startTime, value);
                OnPropertyChanged(nameof(DefaultEndTime));
                OnPropertyChanged(nameof(FormattedStartTime));
            }
        }

        /// <summary>
        /// Форматированное время начала сна
        /// </summary>
        public FormattedString FormattedStartTime => StringHelper.GetPrimaryFormattedTime(StartTime);

        /// <summary>
        /// Дата начала сна
        /// </summary>
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                SetProperty(ref _startDate, value);
                OnPropertyChanged(nameof(DefaultEndDate));
                OnPropertyChanged(nameof(FormattedStartDate));
            }
        }

        /// <summary>
        /// Форматированная дата начала сна
        /// </summary>
        public FormattedString FormattedStartDate => StringHelper.GetPrimaryFormattedDate(StartDate, "dd MMM");

        /// <summary>
        /// Время окончания сна
        /// </summary>
        public TimeSpan? EndTime
        {
            get => _endTime;
            // After loading, picking an end time while no end date exists also derives the date.
            // If the end time is earlier than the start, the sleep crosses midnight: start 21:30
            // and end 06:45 give an end date of the next day and set IsNight. An equal or later
            // time, such as 13:00 to 14:30, gives the start date and leaves IsNight unchanged.
            set
            {
                SetProperty(ref _endTime, value);
                if (!IsInitCompleted)
                {
                    return;
                }

                if (!_endDate.HasValue &&
                    !_isResetting)
                {
                    if (EndTime < StartTime)
                    {
                        _endDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day)
                                       .AddDays(1)
                                       .Date;
                        IsNight = true;
                    }
                    else
                    {
                        _endDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day).Date;
                    }

                    // The date field was written directly, so EndDate's setter logic does not run,
                    // and the binding is notified here by hand.
                    OnPropertyChanged(nameof(EndDate));
                }

                OnPropertyChanged(nameof(FormattedEndTime));
            }
        }

        /// <summary>
        /// Форматированное время окончания сна
        /// </summary>
        public FormattedString FormattedEndTime
        {
            // An unset end time yields an empty FormattedString instead of a formatted value.
            get
            {
                if (!EndTime.HasValue)
                {
                    return new FormattedString();
                }

                return StringHelper.GetPrimaryFormattedTime(EndTime.Value);
            }
        }


        /// <summary>
        /// Форматированная заглушка для времени окончания сна
        /// </summary>
        public FormattedString FormattedPlaceholderEndTime => StringHelper.GetSecondaryFormattedString(
            LocalizedResources.Time);

        /// <summary>
        /// Дата окончания сна
        /// </summary>
        public DateTime? EndDate
        {
            get => _endDate;
            // After loading, picking an end date while no end time exists fills the time with
            // StartTime plus 30 minutes, the same value as DefaultEndTime; a start of 14:10 gives
            // 14:40. The time field is written directly, so EndTime's date derivation does not
            // run.
            set
            {
                SetProperty(ref _endDate, value);
                if (!IsInitCompleted)
                {
                    return;
                }

                if (!_endTime.HasValue &&
                    !_isResetting)
                {
                    _endTime = StartTime.Add(TimeSpan.FromMinutes(30));
                    OnPropertyChanged(nameof(EndTime));
                }

                OnPropertyChanged(nameof(FormattedEndDate));
            }
        }

        /// <summary>
        /// Форматированная дата окончания сна
        /// </summary>
        public FormattedString FormattedEndDate
        {
            get
            {
                if (!EndDate.HasValue)
                {
                    return new FormattedString();
                }

                return StringHelper.GetPrimaryFormattedDate(EndDate.Value, "dd MMM");
            }
        }

        /// <summary>
        /// Форматированная заглушка для даты окончания сна
        /// </summary>
        public FormattedString EndDatePlaceholder => StringHelper.GetSecondaryFormattedString(
            LocalizedResources.Date);

        /// <summary>
        /// Время конца сна по умолчанию (+30 минут от времени начала сна)
        /// </summary>
        public TimeSpan DefaultEndTime => StartTime.Add(TimeSpan.FromMinutes(30));


        /// <summary>
        /// Дата конца сна по умолчанию (+ 30 минут от даты начала сна)
        /// </summary>
        public DateTime DefaultEndDate => StartDate.AddMinutes(30).Date;

        /// <summary>
        /// Признак ночного сна
        /// </summary>
        public bool IsNight
        {
            get => _isNight;
            set => SetProperty(ref _isNight, value);
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        /// <summary>
        /// Доступные места для сна
        /// </summary>
        public ObservableCollection<SleepPlaceItemViewModel> SleepPlaces
        {
            get => _sleepPlaces;
            private set => SetProperty(ref _sleepPlaces, value);
        }

        /// <summary>
        /// Выбранные метки
        /// </summary>
        public ObservableCollection<SleepTagItemViewModel> SelectedTags
        {
            get => _selectedTags;
            // IsTagsEmpty is derived from the collection, so replacing the collection re-raises
            // it. In-place removals in OnDeleteTag raise it themselves.
            private set
            {
                SetProperty(ref _selectedTags, value);
                OnPropertyChanged(nameof(IsTagsEmpty));
            }
        }

        /// <summary>
        /// Признак отсутствия меток
        /// </summary>
        public bool IsTagsEmpty => !SelectedTags.Any();

        /// <summary>
        /// Заголовок страницы
        /// </summary>
        public string PageTitle
        {
            get => _pageTitle;
            private set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        /// Видимость списка доступных меток
        /// </summary>
        public bool IsTagsVisible => AppSettings.ShowTags;

        /// <summary>
        /// Видимость списка доступных мест для сна
        /// </summary>
        public bool IsSleepPlacesVisible => AppSettings.ShowSleepPlaces;

        /// <summary>
        /// Доступные события
        /// </summary>
        public ObservableCollection<SleepEventItemViewModel> Events { get; }

        /// <summary>
        /// Runs when the popup pushed by OnShowTagsDialog closes. The handler detaches itself first
        /// so the closed dialog no longer refers to this view model. Only a confirmed dialog
        /// changes the tags, and its ids replace the current selection rather than adding to it.
        /// </summary>
        private void OnTagSelectionDialogDisappearing(object sender, EventArgs e)
        {
            var dialog = (TagSelectionDialog)sender;
            dialog.Disappearing -= OnTagSelectionDialogDisappearing;

            var viewModel = (TagSelectionDialogViewModel)dialog.BindingContext;
            if (viewModel.IsConfirmed)
            {
                var selectedTagIds = viewModel.SelectedTagIds;
                UpdatedSelectedTags(selectedTagIds);
            }
        }

        /// <summary>
        /// Runs when the popup pushed by OnAddTag closes. NewTagId is merged with the tags already
        /// selected because isAdding is true, and no confirmation flag is checked here.
        /// </summary>
        private void OnTagEditorDialogDisappearing(object sender, EventArgs e)
        {
            var dialog = (TagEditorDialog)sender;
            dialog.Disappearing -= OnTagEditorDialogDisappearing;

            var viewModel = (TagEditorDialogViewModel)dialog.BindingContext;
            var tagId = viewModel.NewTagId;
            UpdatedSelectedTags(new[] { tagId }, true);
        }

        /// <summary>
        /// Reads DreamToEdit, where an absent value or one that is not a SleepItemDb means a new
        /// sleep, and DreamDateKey. Backing fields are written directly and change events are
        /// raised afterwards in one batch, so none of the setters' cross-updates run during
        /// loading.
        /// </summary>
        private async Task OnNewNavigationAsync(IDictionary<string, object> navigationParameters)
        {
            SleepItemDb sleepToViewModel = null;
            if (navigationParameters.ContainsKey("DreamToEdit"))
            {
                sleepToViewModel = navigationParameters["DreamToEdit"] as SleepItemDb;
            }

            if (navigationParameters.ContainsKey("DreamDateKey"))
            {
                _currentDate = (DateTime)navigationParameters["DreamDateKey"];
            }

            var currentProfile = _cacheService.SelectedChild;

            // A new sleep gets a fresh SleepItemDb for the selected child with Id 0, which the
            // branch below treats as new.
            if (sleepToViewModel == null)
            {
                PageTitle = LocalizedResources.SleepEditor_NewSleep;
                sleepToViewModel = new SleepItemDb { ChildId = currentProfile.Id };
            }
            else
            {
                PageTitle = LocalizedResources.Common_Edit;

                EventAggregator.Current.SendMessage(EventAggregatorKeys.UpdateSleepEditorToolbar, true);
            }

            _sleepId = sleepToViewModel.Id;
            // For a new sleep the start is split from _currentDate. A value of 14:25 on some day
            // gives StartDate at midnight of that day and StartTime 14:25. No end is set, and the
            // place comes from the repository's last place for the child on a worker thread.
            if (sleepToViewModel.Id == 0)
            {
                _startTime = _currentDate.TimeOfDay;
                _startDate = _currentDate.Date;
                _placeId = await Task.Run(() => _repository.GetLastSleepPlace(false, currentProfile.Id));
            }
            else
            {
                // A stored end of null leaves both end fields null, so an ongoing sleep opens with
                // no end.
                _startDate = sleepToViewModel.StartTime.Date;
                _startTime = sleepToViewModel.StartTime.TimeOfDay;
                _endDate = sleepToViewModel.EndTime?.Date;
                _endTime = sleepToViewModel.EndTime?.TimeOfDay;
                _placeId = sleepToViewModel.Place;
                _comment = sleepToViewModel.Comment;
                _isNight = sleepToViewModel.IsNight;
            }

            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(FormattedStartDate));
            OnPropertyChanged(nameof(StartTime));
            OnPropertyChanged(nameof(FormattedStartTime));


            OnPropertyChanged(nameof(EndDate));
            OnPropertyChanged(nameof(FormattedEndDate));
            OnPropertyChanged(nameof(EndDatePlaceholder));
            OnPropertyChanged(nameof(EndTime));
            OnPropertyChanged(nameof(FormattedEndTime));
            OnPropertyChanged(nameof(FormattedPlaceholderEndTime));
            OnPropertyChanged(nameof(Comment));
            OnPropertyChanged(nameof(IsNight));

            // Places and tags load only when their setting is on. Tags are also skipped for a new
            // sleep, which has no relations yet.
            if (AppSettings.ShowSleepPlaces)
            {
                await InitPlacesAsync(_placeId);
            }

            if (AppSettings.ShowTags &&
                sleepToViewModel.Id != 0)
            {
                var relations = await Task.Run(
                    () => _sleepRelationsRepository.GetRelationsForSleep(sleepToViewModel.Id));
                UpdatedSelectedTags(relations.Select(tr => tr.TagId).ToArray());
            }

            await LoadEventsAsync();
        }

        /// <summary>
        /// Rebuilds SleepPlaces from all stored places and attaches OnSleepPlacePropertyChanged to
        /// each new item. The selection is applied only after the new collection is assigned,
        /// because setting IsSelected calls that handler, which works over SleepPlaces. A null id,
        /// or one with no matching place, selects nothing here; OnPlaceDialogDisappearing passes
        /// -1.
        /// </summary>
        private async Task InitPlacesAsync(int? selectedPlaceId)
        {
            var tempPlaces = new List<SleepPlaceItemViewModel>(10);
            var dbPlaces = await Task.Run(() => _sleepPlacesFacade.GetAll());
            foreach (var place in dbPlaces)
            {
                var placeItemViewModel = new SleepPlaceItemViewModel(place);
                placeItemViewModel.PropertyChanged += OnSleepPlacePropertyChanged;
                tempPlaces.Add(placeItemViewModel);
            }

            // SetFirstAndLast is applied before the list is wrapped. The same step follows every
            // rebuild of places, tags and events.
            tempPlaces.SetFirstAndLast();
            SleepPlaces = new ObservableCollection<SleepPlaceItemViewModel>(tempPlaces);

            if (selectedPlaceId.HasValue)
            {
                var selectedPlace = SleepPlaces.FirstOrDefault(x => x.Id == selectedPlaceId);
                if (selectedPlace != null)
                {
                    selectedPlace.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Clears Events and, when events are enabled, reloads the stored events of _sleepId,
        /// newest first. For a new sleep this queries with id 0. Each item gets _currentDate and
        /// ShowEventMenuCommand, the same arguments used when dialog results are added.
        /// </summary>
        private async Task LoadEventsAsync()
        {
            Events.Clear();

            if (AppSettings.ShowSleepEvents)
            {
                var eventsList = await Task.Run(
                    () => _sleepFacade.GetFoodsBySleep(_sleepId));
                var mapped = eventsList.OrderByDescending(x => x.StartDate)
                                       .Select(
                                           x => new SleepEventItemViewModel(
                                               x,
                                               _currentDate,
                                               ShowEventMenuCommand));

                Events.AddRange(mapped);
                Events.SetFirstAndLast();
            }
        }

        /// <summary>
        /// Builds tag items from all stored tags whose ids are in selectedTagIds and sorts the
        /// result by Order. Without isAdding the result replaces the selection; with it, the
        /// current tags are kept and the new ones joined. For example, current tags {2} with ids
        /// {7} give tags 2 and 7 when isAdding is true, and only 7 when it is false. Ids with no
        /// stored tag are dropped. An empty id list, or hidden tags, leaves only the kept tags,
        /// which is an empty list when not adding.
        /// </summary>
        private async Task UpdatedSelectedTags(IReadOnlyCollection<int> selectedTagIds, bool isAdding = false)
        {
            var originalTags = new List<SleepTagItemViewModel>();

            if (isAdding)
            {
                originalTags = SelectedTags.ToList();
            }

            if (AppSettings.ShowTags &&
                selectedTagIds.Any())
            {
                var allTags = await Task.Run(() => _tagsFacade.GetAll());
                var currentTags = allTags
                                  .Where(x => selectedTagIds.Contains(x.Id))
                                  .Select(x => new SleepTagItemViewModel(x, DeleteTagCommand));
                var newTags = currentTags.Concat(originalTags)
                                         .OrderBy(x => x.Order)
                                         .ToArray();
                newTags.SetFirstAndLast();

                SelectedTags = new ObservableCollection<SleepTagItemViewModel>(newTags);
            }
            else
            {
                SelectedTags = new ObservableCollection<SleepTagItemViewModel>(originalTags);
            }
        }

        /// <summary>
        /// InputTransparent acts as a busy flag. A second tap while the confirmation is open
        /// returns at once, and the flag is cleared for both answers.
        /// </summary>
        private async Task OnRemoveSleep()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            var result = await DisplayAlert(
                             LocalizedResources.Common_Remove,
                             string.Format(
                                 LocalizedResources.SleepList_RemoveSleep_Confirmation,
                                 $"{FormattedStartTime} - {FormattedEndTime}"),
                             LocalizedResources.Yes,
                             LocalizedResources.No);
            if (result)
            {
                // One background task deletes the sleep, then its tag relations one by one through
                // the tags facade, then its events. After that the list and stats pages are
                // flagged with NeedRefreshData and the page closes.
                await Task.Run(
                    () =>
                        {
                            _sleepFacade.Remove(_sleepId);

                            var relationsToDelete = _tagsFacade.GetRelationsForSleep(_sleepId);
                            foreach (var relation in relationsToDelete)
                            {
                                _tagsFacade.RemoveTagRelationById(relation.Id);
                            }

                            _sleepFacade.RemoveSleepEventsForSleep(_sleepId);
                        });

                NavigationHelper.AddNavigationParameterByPageType(
                    typeof(SleepListPage),
                    "NeedRefreshData");
                NavigationHelper.AddNavigationParameterByPageType(
                    typeof(SleepStatsPage),
                    "NeedRefreshData");
                CloseCommand.Execute(null);
            }

            InputTransparent = false;
        }

        /// <summary>
        /// Validation and the night-time prompt can both stop the save before anything is written.
        /// After that the sleep is stored, its tag relations are rebuilt and event changes are
        /// applied. StartTime keeps its seconds here, while ValidateSleep compares times with
        /// seconds set to zero.
        /// </summary>
        private async Task OnSave()
        {
            var currentProfile = _cacheService.SelectedChild;

            var error = ValidateSleep(currentProfile.Id);
            if (!string.IsNullOrEmpty(error))
            {
                await PopupHelper.ShowErrorAsync(error);
                return;
            }

            var itemToSave = new SleepItemDb
                                 {
                                     Id = _sleepId,
                                     StartTime = new DateTime(
                                         StartDate.Year,
                                         StartDate.Month,
                                         StartDate.Day,
                                         StartTime.Hours,
                                         StartTime.Minutes,
                                         StartTime.Seconds),
                                     Comment = Comment,
                                     IsNight = IsNight,
                                     ChildId = currentProfile.Id
                                 };

            // Warns when the night flag disagrees with NightTimeHelper's reading of the start
            // time. For example, IsNight false while IsNightTime(StartTime) is true selects the
            // day-sleep-at-night text. Answering No cancels the save.
            if (NightTimeHelper.IsNightTime(StartTime) != itemToSave.IsNight)
            {
                var message = NightTimeHelper.IsNightTime(StartTime)
                                  ? LocalizedResources.SleepEditor_Validation_DaySleepNightTime
                                  : LocalizedResources.SleepEditor_Validation_NightSleepDayTime;
                var result = await DisplayAlert(
                                 LocalizedResources.Warning,
                                 message,
                                 LocalizedResources.Yes,
                                 LocalizedResources.No);
                if (!result)
                {
                    return;
                }
            }

            // An end is stored only when both date and time are set; otherwise EndTime stays unset
            // on the saved item, which marks it as ongoing.
            if (EndTime.HasValue &&
                EndDate.HasValue)
            {
                itemToSave.EndTime = new DateTime(
                    EndDate.Value.Year,
                    EndDate.Value.Month,
                    EndDate.Value.Day,
                    EndTime.Value.Hours,
                    EndTime.Value.Minutes,
                    EndTime.Value.Seconds);
            }

            // When places are shown but none is selected, Place stays unset on the saved item,
            // even for an existing sleep.
            if (AppSettings.ShowSleepPlaces)
            {
                var selectedPlace = SleepPlaces.FirstOrDefault(x => x.IsSelected);
                if (selectedPlace != null)
                {
                    itemToSave.Place = selectedPlace.Id;
                }
            }
            else if (_sleepId != 0)
            {
                // Hidden places leave an edited sleep's stored place as it was.
                itemToSave.Place = _placeId;
            }

            // All existing relations are removed before saving and re-created from SelectedTags
            // afterwards, so tags removed in the editor disappear. These repository calls run on
            // the calling thread, unlike AddOrUpdate.
            if (_sleepId != 0)
            {
                var relations = _sleepRelationsRepository.GetRelationsForSleep(_sleepId);
                foreach (var relation in relations)
                {
                    _sleepRelationsRepository.Remove(relation.Id);
                }
            }

            // The tag relations and events below read itemToSave.Id after this call, so for a new
            // sleep they depend on AddOrUpdate setting the Id.
            await Task.Run(() => _repository.AddOrUpdate(itemToSave));

            foreach (var id in SelectedTags)
            {
                var relation = new SleepToSleepTagRelationDb { SleepId = itemToSave.Id, TagId = id.Id };
                _sleepRelationsRepository.Add(relation);
            }

            // The event facade is called only when at least one event was added, edited or
            // removed.
            if (Events.Any(
                x => x.ItemType != ItemType.None))
            {
                var eventsToAddOrUpdate = Events.Where(
                                                    x => x.ItemType == ItemType.Added ||
                                                         x.ItemType == ItemType.Edited)
                                                .Select(x => x.InnerItem);
                // Each added or edited event is bound to the saved sleep and the selected child
                // before it is written.
                foreach (var item in eventsToAddOrUpdate)
                {
                    item.SleepId = itemToSave.Id;
                    item.ChildId = currentProfile.Id;
                }

                // Removed events stay in Events until this point. They are deleted from storage
                // only on save, so leaving the page without saving keeps them.
                var foodToRemove = Events.Where(x => x.ItemType == ItemType.Removed)
                                         .Select(x => x.InnerItem);
                await Task.Run(
                    () =>
                        {
                            _sleepFacade.AddOrUpdateSleepEvents(eventsToAddOrUpdate);
                            _sleepFacade.RemoveSleepFood(foodToRemove);
                        });
            }

            NavigationHelper.AddNavigationParameterByPageType(
                typeof(SleepListPage),
                "NeedRefreshData");
            NavigationHelper.AddNavigationParameterByPageType(
                typeof(SleepStatsPage),
                "NeedRefreshData");
            CloseCommand.Execute(null);
        }

        /// <summary>
        /// Opens the place editor with id 0 and an empty name. InputTransparent is cleared once the
        /// push returns, and the dialog's outcome is handled later by OnPlaceDialogDisappearing.
        /// </summary>
        private async Task OnAddSleepPlace()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            var dialog = new SleepPlaceEditorDialog(0, string.Empty);
            dialog.Disappearing += OnPlaceDialogDisappearing;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog);
            InputTransparent = false;
        }

        /// <summary>
        /// Only a successful save reloads the places. The rebuild is passed -1 instead of the
        /// current selection, so InitPlacesAsync selects only a place whose id is -1.
        /// </summary>
        private void OnPlaceDialogDisappearing(object sender, EventArgs e)
        {
            var dialog = (SleepPlaceEditorDialog)sender;
            dialog.Disappearing -= OnPlaceDialogDisappearing;

            var viewModel = (SleepPlaceEditorDialogViewModel)dialog.BindingContext;
            if (viewModel.IsSuccessSave)
            {
                InitPlacesAsync(-1);
            }
        }

        /// <summary>
        /// Opens the tag editor for a new SleepTagDb behind the same busy-flag guard.
        /// OnTagEditorDialogDisappearing adds the resulting tag.
        /// </summary>
        private async Task OnAddTag()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            var dialog = new TagEditorDialog(new SleepTagDb());
            dialog.Disappearing += OnTagEditorDialogDisappearing;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog);
            InputTransparent = false;
        }

        /// <summary>
        /// Removes the tag in place rather than replacing SelectedTags, so the setter's
        /// notification does not fire and IsTagsEmpty is raised here instead. A null parameter is
        /// ignored.
        /// </summary>
        private void OnDeleteTag(SleepTagItemViewModel tag)
        {
            if (tag == null)
            {
                return;
            }

            SelectedTags.Remove(tag);
            SelectedTags.SetFirstAndLast();

            OnPropertyChanged(nameof(IsTagsEmpty));
        }

        /// <summary>
        /// The dialog receives the sleep id and the ids already selected.
        /// OnTagSelectionDialogDisappearing applies the confirmed result.
        /// </summary>
        private async Task OnShowTagsDialog()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            var dialog = new TagSelectionDialog(_sleepId, SelectedTags.Select(x => x.Id).ToArray());
            dialog.Disappearing += OnTagSelectionDialogDisappearing;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog);
            InputTransparent = false;
        }

        /// <summary>
        /// Clears the end by writing both fields directly and raising their notifications while
        /// _isResetting is set, so any EndTime or EndDate setter call in that window does not
        /// refill the other half. Without the flag, setting EndDate while the time is null would
        /// put StartTime plus 30 minutes back into EndTime.
        /// </summary>
        private void OnResetEndTime()
        {
            _isResetting = true;

            _endTime = null;
            OnPropertyChanged(nameof(EndTime));

            _endDate = null;
            OnPropertyChanged(nameof(EndDate));

            _isResetting = false;
        }

        /// <summary>
        /// EndDate is set first. With no end time, its setter fills StartTime plus 30 minutes,
        /// which the next line overwrites. Because an end date then exists, the EndTime setter
        /// neither derives a date nor changes IsNight. For example, a start of 22:00 yesterday with
        /// now at 07:10 gives an end of today 07:10.
        /// </summary>
        private void OnSetEndTimeToNow()
        {
            EndDate = DateTime.Today;
            EndTime = DateTime.Now.TimeOfDay;
        }

        /// <summary>
        /// Open popups are closed before the busy check. The dialog gets the sleep's start and,
        /// when both end parts are set, its end, each without seconds, along with a new SleepFoodDb
        /// and an empty presentation id. AddFoodFromDialog, subscribed under
        /// SleepEditorFoodNewItem, is the member that adds new events to Events.
        /// </summary>
        private async Task OnAddEvent()
        {
            await PopupHelper.ClosePopupsAsync();
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            var start = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hours, StartTime.Minutes, 0);
            DateTime? end = null;
            if (EndTime.HasValue && EndDate.HasValue)
            {
                end = new DateTime(
                    EndDate.Value.Year,
                    EndDate.Value.Month,
                    EndDate.Value.Day,
                    EndTime.Value.Hours,
                    EndTime.Value.Minutes,
                    0);
            }

            var dialog = new EventEditorDialog(0, new SleepFoodDb(), string.Empty, start, end);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog);
            InputTransparent = false;
        }

        /// <summary>
        /// Passes a clone of the event so changes made in the dialog do not touch the listed item.
        /// PresentationId lets EditFoodFromDialog find and replace that item when the edit comes
        /// back. Start and end are built as in OnAddEvent.
        /// </summary>
        private async Task OnEditEvent(SleepEventItemViewModel item)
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

            var start = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hours, StartTime.Minutes, 0);
            DateTime? end = null;
            if (EndTime.HasValue && EndDate.HasValue)
            {
                end = new DateTime(
                    EndDate.Value.Year,
                    EndDate.Value.Month,
                    EndDate.Value.Day,
                    EndTime.Value.Hours,
                    EndTime.Value.Minutes,
                    0);
            }

            var dialog = new EventEditorDialog(0, item.InnerItem.Clone(), item.PresentationId, start, end);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog);
            InputTransparent = false;
        }

        /// <summary>
        /// Marks the item Removed instead of taking it out of Events. ValidateSleep then ignores
        /// it, and OnSave deletes it from storage.
        /// </summary>
        private async Task OnRemoveEvent(SleepEventItemViewModel item)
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

            item.ItemType = ItemType.Removed;

            InputTransparent = false;
        }

        /// <summary>
        /// Shows a bottom sheet with edit and remove entries whose command parameter is the tapped
        /// item. The title joins the food label with the item's DateString in quotes. A null item
        /// shows nothing.
        /// </summary>
        private async Task OnShowEventMenu(SleepEventItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            var items = new List<BottomSheetItemBase>
                            {
                                new BottomSheetItemWithIcon(
                                    Icons.EditIcon,
                                    LocalizedResources.Edit_Verb,
                                    false)
                                    {
                                        Command = EditEventCommand,
                                        CommandParameter = item
                                    },
                                new BottomSheetItemWithIcon(
                                    Icons.DeleteIcon,
                                    LocalizedResources.Common_Remove,
                                    true)
                                    {
                                        Command = RemoveEventCommand,
                                        CommandParameter = item
                                    },
                            };

            await PopupHelper.ShowBottomSheetAsync(
                items,
                LocalizedResources.Common_Food + " '" + item.DateString + "'");
        }

        /// <summary>
        /// Returns the first failing rule's localized message, or an empty string when the sleep
        /// passes every check. Start and end are compared with seconds set to zero. The parameter
        /// holds the selected child's id.
        /// </summary>
        private string ValidateSleep(int currentProfile)
        {
            var start = new DateTime(
                StartDate.Year,
                StartDate.Month,
                StartDate.Day,
                StartTime.Hours,
                StartTime.Minutes,
                0);

            // Every event not marked Removed must start at or after the sleep's start.
            if (Events.Any(
                x => x.ItemType != ItemType.Removed &&
                     x.InnerItem.StartDate < start))
            {
                return LocalizedResources.SleepEditor_Validation_Events_Error1;
            }

            if (EndTime.HasValue &&
                EndDate.HasValue)
            {
                var end = new DateTime(
                    EndDate.Value.Year,
                    EndDate.Value.Month,
                    EndDate.Value.Day,
                    EndTime.Value.Hours,
                    EndTime.Value.Minutes,
                    0);
                // An end equal to the start fails here. A day sleep from 23:00 to 00:30 the next
                // day passes this check but fails the same-date rule. A night sleep from 21:00 to
                // 22:00 the next day lasts 25 hours and fails the one-day limit, while exactly 24
                // hours passes it.
                if (end <= start)
                {
                    return LocalizedResources.SleepEditor_Validation_Sleep_Error2;
                }

                if (!IsNight &&
                    start.Date != end.Date)
                {
                    return LocalizedResources.SleepEditor_Validation_Sleep_Error3;
                }

                if (IsNight)
                {
                    var timeSpan = end - start;
                    if (timeSpan.TotalDays > 1)
                    {
                        return LocalizedResources.AddEditDreamViewModel_Error_4;
                    }
                }

                // No event may start after the end. Without an end, this check and the duration
                // checks above are skipped.
                if (Events.Any(
                    x => x.ItemType != ItemType.Removed &&
                         x.InnerItem.StartDate > end))
                {
                    return LocalizedResources.SleepEditor_Validation_Events_Error2;
                }
            }

            // Sleeps are fetched for the day before, the day of and the day after the start, then
            // merged by Id so a sleep returned for more than one day is kept only once.
            var dic = new Dictionary<int, SleepItemDb>(10);
            var previousSleep = _repository.GetAllSleepsBetweenTodayAndTomorrow(start.AddDays(-1), currentProfile);
            var currentSleep = _repository.GetAllSleepsBetweenTodayAndTomorrow(start, currentProfile);
            var nextSleep = _repository.GetAllSleepsBetweenTodayAndTomorrow(start.AddDays(1), currentProfile);
            foreach (var sleep in previousSleep)
            {
                if (!dic.ContainsKey(sleep.Id))
                {
                    dic.Add(sleep.Id, sleep);
                }
            }

            foreach (var sleep in currentSleep)
            {
                if (!dic.ContainsKey(sleep.Id))
                {
                    dic.Add(sleep.Id, sleep);
                }
            }

            foreach (var sleep in nextSleep)
            {
                if (!dic.ContainsKey(sleep.Id))
                {
                    dic.Add(sleep.Id, sleep);
                }
            }

            // Only the new start is tested against other sleeps, and the end is not compared. The
            // sleep being edited is excluded by _sleepId, and the first match found is reported
            // with its type and times.
            var currentDream = dic.Where(x => x.Key != _sleepId && IsDateInCurrentDream(x.Value, start))
                                  .Select(x => x.Value)
                                  .FirstOrDefault();
            if (currentDream != null)
            {
                // The message wraps the sleep type and times between two localized parts. An open
                // sleep shows only its start, and AppendLine ends the text with a line break.
                var sb = new System.Text.StringBuilder();
                sb.Append(LocalizedResources.SleepEditor_Validation_Sleep_Error5_Part1);

                var sleepType = currentDream.IsNight
                                    ? LocalizedResources.NightSleep
                                    : LocalizedResources.DaySleep;
                sb.Append(sleepType);

                sb.Append($" {currentDream.StartTime:HH:mm (dd MMMM)}");
                if (currentDream.EndTime.HasValue)
                {
                    sb.Append(" - " + currentDream.EndTime.Value.ToString("HH:mm (dd MMMM)"));
                }

                sb.AppendLine(LocalizedResources.SleepEditor_Validation_Sleep_Error5_Part2);
                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// A sleep with no end is measured up to DateTime.Now, and DateHelper.IsDateIntersected
        /// decides whether date falls between its start and that end.
        /// </summary>
        private static bool IsDateInCurrentDream(SleepItemDb sleep, DateTime date)
        {
            var endDate = sleep.EndTime ?? DateTime.Now;
            var result = DateHelper.IsDateIntersected(sleep.StartTime, endDate, date);
            return result;
        }

        /// <summary>
        /// Only IsSelected changes matter here. The handler is detached from every place while
        /// SetSelection runs over SleepPlaces, so any IsSelected change it makes does not re-enter
        /// this method. The handler is re-attached afterwards.
        /// </summary>
        private void OnSleepPlacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ISelectable.IsSelected))
            {
                return;
            }

            foreach (var sleepPlaceItemViewModel in SleepPlaces)
            {
                sleepPlaceItemViewModel.PropertyChanged -= OnSleepPlacePropertyChanged;
            }

            (sender as ISelectable).SetSelection(SleepPlaces, true);

            foreach (var sleepPlaceItemViewModel in SleepPlaces)
            {
                sleepPlaceItemViewModel.PropertyChanged += OnSleepPlacePropertyChanged;
            }
        }

        /// <summary>
        /// Finds the listed event by PresentationId and swaps it for a new item marked Edited. A
        /// null result, or one whose id matches nothing, changes nothing. An event that was Added
        /// becomes Edited, and OnSave still writes it through AddOrUpdateSleepEvents because it
        /// treats both states the same.
        /// </summary>
        private void EditFoodFromDialog(EventDialogResult editedItem)
        {
            if (editedItem == null)
            {
                return;
            }

            var itemsToRemove = Events.FirstOrDefault(x => x.PresentationId == editedItem.PresentationId);
            if (itemsToRemove != null)
            {
                Events.Remove(itemsToRemove);

                var viewModel = new SleepEventItemViewModel(
                    editedItem.Item,
                    _currentDate,
                    ShowEventMenuCommand)
                                    {
                                        ItemType = ItemType.Edited
                                    };

                // Events is rebuilt by clearing it and re-adding a sorted copy, which keeps
                // newest-first order by event start and refreshes SetFirstAndLast.
                var newList = Events.ToList();
                newList.Add(viewModel);
                Events.Clear();

                Events.AddRange(
                    newList.OrderByDescending(x => x.InnerItem.StartDate));
                Events.SetFirstAndLast();
            }
        }

        /// <summary>
        /// Adds the dialog's event as a new item marked Added so OnSave writes it. A null result is
        /// ignored, and the list is re-sorted newest first in the same way as after an edit.
        /// </summary>
        private void AddFoodFromDialog(EventDialogResult newItem)
        {
            if (newItem == null)
            {
                return;
            }

            var viewModel = new SleepEventItemViewModel(newItem.Item, _currentDate, ShowEventMenuCommand)
                                {
                                    ItemType = ItemType.Added
                                };

            var newList = Events.ToList();
            newList.Add(viewModel);
            Events.Clear();

            Events.AddRange(
                newList.OrderByDescending(x => x.InnerItem.StartDate));
            Events.SetFirstAndLast();
        }
    }
}
