using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Controls.Tabs;
using XamarinForms.Core.Infrastructure.Interfaces;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace GallaNix.Areas.Settings.ViewModels
{
    /// <summary>
    /// Settings screen holding two ordered lists, sleep places and sleep tags, shown one at a time
    /// by the selected segment. Edits are persisted through the facades, and the sleep list and
    /// stats pages are flagged to reload.
    /// </summary>
    public sealed class KnowledgeBaseSettingsViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Set by a drag-starting command and read by the matching drop command; it holds the last
        /// item whose drag was allowed, so a refused drag leaves the previous value in place.
        /// </summary>
        private IDraggableItem _draggedItem;

        private readonly ITagsFacade _tagsFacade;
        private readonly ISleepPlacesFacade _sleepPlacesFacade;

        private int _selectedSegment;

        private ObservableCollection<KbSleepPlaceItemViewModel> _sleepPlaces;
        private ObservableCollection<KbTagItemViewModel> _sleepTags;
        #endregion

        #region overriden

        public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            // Reloads on first show or when another page has queued the refresh flag; otherwise
            // returning to this screen keeps the lists already in memory.
            if (navigationParameters.ContainsKey("NeedRefreshData") || !IsInitCompleted)
            {
                await InitPlaces();
                await InitTagsAsync();
                IsInitCompleted = true;
            }
        }

        #endregion

        public KnowledgeBaseSettingsViewModel()
        {
            _tagsFacade = FastContainer.Resolve<ITagsFacade>();
            _sleepPlacesFacade = FastContainer.Resolve<ISleepPlacesFacade>();

            Tabs = new ObservableCollection<TabOption>
            {
                new TabOption(LocalizedResources.KnowledgeBase_SleepPlaces),
                new TabOption(LocalizedResources.Tags)
            };

            Segments = new ObservableCollection<SegmentedControlOption>
            {
                new SegmentedControlOption(LocalizedResources.KnowledgeBase_SleepPlaces),
                new SegmentedControlOption(LocalizedResources.Tags)
            };
        }

        #region public properties

        public ObservableCollection<TabOption> Tabs { get; }

        public ObservableCollection<SegmentedControlOption> Segments { get; }

        /// <summary>
        /// The view binds visibility and the add button caption to this index, so all three
        /// dependent properties are raised on every set, even when the value is unchanged.
        /// </summary>
        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                SetProperty(ref _selectedSegment, value);

                OnPropertyChanged(nameof(ButtonText));
                OnPropertyChanged(nameof(IsPlacesVisible));
                OnPropertyChanged(nameof(IsTagsVisible));
            }
        }

        public ObservableCollection<KbSleepPlaceItemViewModel> SleepPlaces
        {
            get => _sleepPlaces;
            private set => SetProperty(ref _sleepPlaces, value);
        }

        public ObservableCollection<KbTagItemViewModel> SleepTags
        {
            get => _sleepTags;
            private set => SetProperty(ref _sleepTags, value);
        }

        public bool IsPlacesVisible => SelectedSegment == 0;

        public bool IsTagsVisible => SelectedSegment == 1;

        public string ButtonText => SelectedSegment == 0
            ? LocalizedResources.KnowledgeBase_AddSleepPlace
            : LocalizedResources.KnowledgeBase_AddTag;

        #endregion

        #region public commands

        /// <summary>
        /// The command properties build a new instance on every read; each list item receives its
        /// own instance when the lists are rebuilt.
        /// </summary>
        public ICommand AddCommand => new Command(OnAdd);

        #region sleep places

        private ICommand AddSleepPlaceCommand => new AsyncCommand(OnAddSleepPlace);

        private ICommand PlaceDragStartingCommand => new Command<IDraggableItem>(OnPlaceDragStarting);

        private ICommand PlaceDropCompletedCommand => new AsyncCommand(OnPlaceDropCompleted);

        private ICommand PlaceDropCommand => new Command<IDraggableItem>(OnPlaceDrop);

        private ICommand EditSleepPlaceCommand => new AsyncCommand<KbSleepPlaceItemViewModel>(OnEditSleepPlace);

        private ICommand DeleteSleepPlaceCommand => new AsyncCommand<KbSleepPlaceItemViewModel>(OnDeleteSleepPlaceEntry);

        #endregion

        #region tags

        private ICommand AddTagCommand => new AsyncCommand(OnAddTag);

        private ICommand TagDragStartingCommand => new Command<IDraggableItem>(OnTagDragStarting);

        private ICommand TagDropCompletedCommand => new AsyncCommand(OnTagDropCompleted);

        private ICommand TagDropCommand => new Command<IDraggableItem>(OnTagDrop);

        private ICommand EditTagCommand => new AsyncCommand<KbTagItemViewModel>(OnEditTag);

        private ICommand DeleteTagCommand => new AsyncCommand<KbTagItemViewModel>(OnDeleteTag);

        #endregion

        #endregion

        #region add item

        private void OnAdd()
        {
            // Segment 0 is sleep places; any other value adds a tag.
            if (SelectedSegment == 0)
            {
                AddSleepPlaceCommand.Execute(null);
                return;
            }

            AddTagCommand.Execute(null);
        }

        #endregion

        #region sleep places

        private void OnPlaceDragStarting(IDraggableItem item)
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
        /// Rewrites Order as the current position (0, 1, 2, ...) of every place after a move, saves
        /// the whole list and reloads it so the items come back sorted from storage.
        /// </summary>
        private async Task OnPlaceDropCompleted()
        {
            // Skipped while an add dialog is being opened.
            if (InputTransparent)
            {
                return;
            }

            ShowAnimation(true);

            for (int i = 0; i < SleepPlaces.Count; i++)
            {
                SleepPlaces[i].InnerItem.Order = i;
            }

            // The save runs off the UI thread; the item view models are rebuilt afterwards by the
            // reload, which also recalculates first and last markers.
            await Task.Run(() => _sleepPlacesFacade.AddOrUpdate(SleepPlaces.Select(x => x.InnerItem)));

            await InitPlaces();

            HideAnimation();
        }

        /// <summary>
        /// Only moves the item in memory; the new order is saved when the drop completes.
        /// </summary>
        private void OnPlaceDrop(IDraggableItem item)
        {
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            // If the dragged item is null or from the other list, IndexOf returns -1.
            var oldIndex = SleepPlaces.IndexOf(_draggedItem as KbSleepPlaceItemViewModel);
            var newIndex = SleepPlaces.IndexOf(item as KbSleepPlaceItemViewModel);
            if (oldIndex < 0)
            {
                return;
            }
            SleepPlaces.Move(oldIndex, newIndex);
        }

        private async Task OnAddSleepPlace()
        {
            if (InputTransparent)
            {
                return;
            }
            // Blocks reentry and drag and drop while the popup is being pushed; it is cleared once
            // the push returns, not when the dialog closes.
            InputTransparent = true;

            // Id 0 with an empty header opens the editor in create mode.
            var dlg = new SleepPlaceEditorDialog(0, string.Empty);
            // The handler unsubscribes itself and reloads the list after the dialog closes.
            dlg.Disappearing += OnPlaceDialogDisappearing;
            await PopupNavigation.Instance.PushAsync(dlg);

            InputTransparent = false;
        }

        private async Task OnEditSleepPlace(KbSleepPlaceItemViewModel sleepPlaceItem)
        {
            // Closes any open popup before the null check, so a null item still dismisses popups.
            await PopupHelper.ClosePopupsAsync();
            if (sleepPlaceItem == null)
            {
                return;
            }

            var dlg = new SleepPlaceEditorDialog(sleepPlaceItem.Id, sleepPlaceItem.Header);
            dlg.Disappearing += OnPlaceDialogDisappearing;
            await PopupNavigation.Instance.PushAsync(dlg);
        }

        private async Task OnDeleteSleepPlaceEntry(KbSleepPlaceItemViewModel sleepPlaceItem)
        {
            await PopupHelper.ClosePopupsAsync();

            if (sleepPlaceItem == null)
            {
                return;
            }

            // Removal is awaited on the calling thread, unlike the other facade calls, which are
            // wrapped in Task.Run.
            await _sleepPlacesFacade.RemovePlaceAsync(sleepPlaceItem.Id, sleepPlaceItem.Header);

            await InitPlaces();

            // A removed place can change past sleeps, so both the list and the stats pages reload
            // when next shown.
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
        }

        #endregion

        #region tags

        private async Task OnAddTag()
        {
            if (InputTransparent)
            {
                return;
            }
            InputTransparent = true;

            var dlg = new TagEditorDialog(new SleepTagDb());
            dlg.Disappearing += OnTagEditorDialogDisappearing;
            await PopupNavigation.Instance.PushAsync(dlg);

            InputTransparent = false;
        }

        private void OnTagDragStarting(IDraggableItem item)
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
        /// Same as the place version: positions become Order values, then the list is saved and
        /// reloaded.
        /// </summary>
        private async Task OnTagDropCompleted()
        {
            if (InputTransparent)
            {
                return;
            }

            ShowAnimation(true);

            for (int i = 0; i < SleepTags.Count; i++)
            {
                SleepTags[i].InnerItem.Order = i;
            }

            await Task.Run(() => _tagsFacade.AddOrUpdate(SleepTags.Select(x => x.InnerItem)));

            await InitTagsAsync();

            HideAnimation();
        }

        private void OnTagDrop(IDraggableItem item)
        {
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            var oldIndex = SleepTags.IndexOf(_draggedItem as KbTagItemViewModel);
            var newIndex = SleepTags.IndexOf(item as KbTagItemViewModel);
            if (oldIndex < 0)
            {
                return;
            }
            SleepTags.Move(oldIndex, newIndex);
        }

        private async Task OnEditTag(KbTagItemViewModel tag)
        {
            await PopupHelper.ClosePopupsAsync();

            // The dialog edits a clone, so cancelling leaves the shown item unchanged; the list is
            // reloaded from storage when it closes.
            var dlg = new TagEditorDialog(tag.InnerItem.Clone());
            dlg.Disappearing += OnTagEditorDialogDisappearing;
            await PopupNavigation.Instance.PushAsync(dlg);
        }

        private async Task OnDeleteTag(KbTagItemViewModel tag)
        {
            await PopupHelper.ClosePopupsAsync();

            if (tag == null)
            {
                return;
            }

            // The reload and refresh flags are set only when the facade reports that the tag was
            // removed.
            if (await _tagsFacade.RemoveTagAsync(tag.Id, tag.Header))
            {
                await InitTagsAsync();

                NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
                NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
            }
        }

        #endregion

        #region private helper methods

        private async Task InitTagsAsync()
        {
            // Sorted by Order so the positions saved after a drag are shown again in the same
            // sequence.
            var tags = (await Task.Run(() => _tagsFacade.GetAll()))
                .OrderBy(x => x.Order)
                .Select(x => new KbTagItemViewModel(x))
                .ToArray();

            foreach (var tag in tags)
            {
                tag.EditCommand = EditTagCommand;
                tag.RemoveCommand = DeleteTagCommand;
                tag.DropCommand = TagDropCommand;
                tag.DragStartingCommand = TagDragStartingCommand;
                tag.DropCompletedCommand = TagDropCompletedCommand;
            }

            // Marks the first and last items for styling; it must run again whenever the set of
            // items changes, which is why every change reloads the list.
            UiListHelper.SetFirstAndLast(tags);

            // The collection is replaced instead of updated, so bindings receive a property change
            // instead of item events.
            SleepTags = new ObservableCollection<KbTagItemViewModel>(tags);
        }

        private async Task InitPlaces()
        {
            var sleepPlaces = (await Task.Run(() => _sleepPlacesFacade.GetAll()))
                .OrderBy(x => x.Order)
                .Select(x => new KbSleepPlaceItemViewModel(x))
                .ToArray();

            foreach (var sleepPlace in sleepPlaces)
            {
                sleepPlace.DropCommand = PlaceDropCommand;
                sleepPlace.DragStartingCommand = PlaceDragStartingCommand;
                sleepPlace.DropCompletedCommand = PlaceDropCompletedCommand;
                sleepPlace.EditCommand = EditSleepPlaceCommand;
                sleepPlace.RemoveCommand = DeleteSleepPlaceCommand;
            }

            UiListHelper.SetFirstAndLast(sleepPlaces);
            SleepPlaces = new ObservableCollection<KbSleepPlaceItemViewModel>(sleepPlaces);
        }

        /// <summary>
        /// async void as an event handler; an exception here is not observed by any caller. Only
        /// the sleep list page is flagged after an edit, not the stats page.
        /// </summary>
        private async void OnPlaceDialogDisappearing(object sender, EventArgs e)
        {
            ((SleepPlaceEditorDialog)sender).Disappearing -= OnPlaceDialogDisappearing;

            await InitPlaces();
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
        }

        private async void OnTagEditorDialogDisappearing(object sender, EventArgs e)
        {
            ((TagEditorDialog)sender).Disappearing -= OnTagEditorDialogDisappearing;

            await InitTagsAsync();
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
        }

        #endregion

        #region scroll handlers

        /// <summary>
        /// Flags every item while its list scrolls so that the item views can react to the
        /// scrolling; cleared again when the scroll ends.
        /// </summary>
        public void PlacesScrollStarted()
        {
            foreach (var item in SleepPlaces)
            {
                item.IsParentScrolledOrSwiped = true;
            }

        }

        public void PlacesScrollEnded()
        {
            foreach (var item in SleepPlaces)
            {
                item.IsParentScrolledOrSwiped = false;
            }
        }

        public void TagsScrollStarted()
        {
            foreach (var item in SleepTags)
            {
                item.IsParentScrolledOrSwiped = true;
            }
        }

        public void TagsScrollEnded()
        {
            foreach (var item in SleepTags)
            {
                item.IsParentScrolledOrSwiped = false;
            }
        }

        #endregion
    }
}
