/*
 * Edits a sleep tag's header and type in one class and shows a bottom-sheet popup in the other.
 * The view model offers three tag types, with Neutral preselected. It reports the form as valid
 * only when the header is non-empty and the header or type differs from the original. On save it
 * rejects a header that the facade reports as already taken, then either creates a new tag or
 * updates the stored one, and closes the popup. The popup styles itself as a bottom sheet, passes
 * the sleep id and tag ids to its binding context, and slides in and out from the bottom.
 */
using Rg.Plugins.Popup.Animations;
using GallaNix.Areas.SleepList.ViewModels.Dialogs;
using GallaNix.Infrastructure.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Additional.Controls;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
    public sealed class TagEditorDialogViewModel : NotifyObject
    {
        public ObservableCollection<SelectableItem> TagTypes { get; } = new ObservableCollection<SelectableItem>();
        
        private readonly ITagsFacade _tagsFacade;
        /// <summary>
        /// Starts as an empty tag, so IsValid and OnSave work even before Init, and its Id of 0
        /// makes a save create a new tag.
        /// </summary>
        private SleepTagDb _originalTag = new SleepTagDb();
        private string _header;

        public TagEditorDialogViewModel()
        {
            _tagsFacade = FastContainer.Resolve<ITagsFacade>();

            TagTypes.Add(new SelectableItem((int)TagTypeMode.Negative, LocalizedResources.TagType_Negative, false));
            // Neutral starts selected, so SelectedTagType returns Neutral's id unless Init or the
            // user picks another type.
            TagTypes.Add(new SelectableItem((int)TagTypeMode.Neutral, LocalizedResources.TagType_Neutral, true));
            TagTypes.Add(new SelectableItem((int)TagTypeMode.Positive, LocalizedResources.TagType_Positive, false));

            foreach (var tagType in TagTypes)
            {
                tagType.PropertyChanged += OnTagTypePropertyChanged;
            }
        }

        public void Init(SleepTagDb originalTag)
        {
            _originalTag = originalTag;

            Header = originalTag.Header;

            // If originalTag.Type matches no entry, the preselected Neutral stays. Setting
            // IsSelected raises PropertyChanged, which runs OnTagTypePropertyChanged.
            var tagType = TagTypes.FirstOrDefault(x => x.Id == originalTag.Type);
            if (tagType != null)
            {
                tagType.IsSelected = true;
            }
        }

        /// <summary>
        /// A new AsyncCommand is created each time this property is read.
        /// </summary>
        public ICommand SaveCommand => new AsyncCommand(OnSave);

        private async Task OnSave()
        {
            if (!IsValid) return;

            // The check receives the original Id along with the header. When it reports a match,
            // an error is shown and the popup stays open.
            if (_tagsFacade.HasEqualsByHeader(_originalTag.Id, Header))
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.NewTagError);

                return;
            }

            SleepTagDb tagToSave;

            // An Id of 0 marks a tag that is not stored yet, and it is added with Order 0.
            if (_originalTag.Id == 0)
            {
                tagToSave = new SleepTagDb
                {
                    Header = Header,
                    Order = 0,
                    Type = SelectedTagType
                };
            }
            else
            {
                // Edits go onto a freshly loaded tag. If none is found, nothing is saved but the
                // popup still closes.
                tagToSave = _tagsFacade.GetById(_originalTag.Id);
                if (tagToSave != null)
                {
                    tagToSave.Header = Header;
                    tagToSave.Type = SelectedTagType;
                }
            }

            if (tagToSave != null)
            {
                // AddOrUpdate runs on a worker thread, and NewTagId is read from tagToSave after
                // that call completes.
                await Task.Run(() => _tagsFacade.AddOrUpdate(tagToSave));

                NewTagId = tagToSave.Id;
            }

            await PopupNavigation.Instance.PopAsync();
        }

        public string Header
        {
            get => _header;
            set
            {
                SetProperty(ref _header, value);
                // IsValid depends on Header, so bindings to it are notified as well.
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public int SelectedTagType
        {
            get
            {
                // -1 is returned when no item is selected.
                var tagTypeValue = -1;

                var selectedTagType = TagTypes.FirstOrDefault(x => x.IsSelected);
                if (selectedTagType != null)
                {
                    tagTypeValue = selectedTagType.Id;
                }

                return tagTypeValue;
            }
        }

        /// <summary>
        /// Example: for a stored tag "Coffee" of type Negative, an unchanged header with Negative
        /// still selected gives false, while selecting Positive gives true.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Header) && (_originalTag.Header != Header || _originalTag.Type != SelectedTagType);

        public int NewTagId { get; private set; }

        private void OnTagTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectableItem.IsSelected))
            {
                // Handlers are detached while SelectableHelper.SetSelection changes the items, so
                // those changes do not re-enter this method; they are attached again afterwards.
                foreach(var tagType in TagTypes)
                {
                    tagType.PropertyChanged -= OnTagTypePropertyChanged;
                }

                SelectableHelper.SetSelection(sender as ISelectable, TagTypes);

                foreach(var tagType in TagTypes)
                {
                    tagType.PropertyChanged += OnTagTypePropertyChanged;
                }
                
                // A type change can flip IsValid, so it is re-evaluated here.
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }

    public partial class TagSelectionDialog : PopupPage
    {
        public TagSelectionDialog(int sleepId, int[] tagIds)
        {
            InitializeComponent();

            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);

            ctrlTitle.InitRootControl(this.grdRoot);

            ((TagSelectionDialogViewModel)BindingContext).Init(sleepId, tagIds);

            // Both animation positions are set to Bottom, matching the bottom-sheet appearance set
            // above.
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
            };
        }
    }
}
