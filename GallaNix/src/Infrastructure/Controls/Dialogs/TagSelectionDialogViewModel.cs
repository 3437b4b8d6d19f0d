/*
 * Backs a popup where the user picks tags for a sleep record. Init loads every tag from the tags
 * facade sorted by Order, marks the ones whose ids were passed in, and publishes them as Tags.
 * Tapping an item toggles its IsSelected flag. Saving sets IsConfirmed and pops the popup, after
 * which SelectedTagIds gives the chosen ids. Tags stays null until Init runs.
 */
using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Models;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
    public sealed class TagSelectionDialogViewModel : NotifyObject
    {
        private int[] _tagIds;
        private readonly ITagsFacade _tagsFacade;
        private ObservableCollection<SelectableTagItemViewModel> _tags;
        public void Init(int sleepId, int[] tagIds)
        {
            SleepId = sleepId;
            _tagIds = tagIds;
            var tags = _tagsFacade.GetAll().OrderBy(x => x.Order).Select(x => new SelectableTagItemViewModel(x, SelectTagCommand)).ToArray();
            UiListHelper.SetFirstAndLast(tags);
            // A null id array leaves every tag unselected, and ids with no matching tag are
            // skipped.
            if (_tagIds != null)
            {
                foreach (var tagId in tagIds)
                {
                    var tag = tags.FirstOrDefault(x => x.Id == tagId);
                    if (tag != null)
                    {
                        tag.IsSelected = true;
                    }
                }
            }

            // Assigned only after the selection flags are set, so the view gets the list already
            // prepared.
            Tags = new ObservableCollection<SelectableTagItemViewModel>(tags);
        }

        public TagSelectionDialogViewModel()
        {
            _tagsFacade = FastContainer.Resolve<ITagsFacade>();
        }

        /// <summary>
        /// Each read builds a new Command, and the items made in Init keep the one they got then.
        /// </summary>
        public ICommand SelectTagCommand => new Command<SelectableTagItemViewModel>(OnSelectTag);

        private void OnSelectTag(SelectableTagItemViewModel tag)
        {
            if (tag == null)
            {
                return;
            }

            tag.IsSelected = !tag.IsSelected;
        }
        
        public ICommand SaveCommand => new AsyncCommand(OnSave);

        private async Task OnSave()
        {
            // Set before the popup is removed, so the flag is already true when the dialog closes.
            IsConfirmed = true;
            await PopupNavigation.Instance.PopAsync();
        }

        public bool IsConfirmed { get; private set; }

        public ObservableCollection<SelectableTagItemViewModel> Tags
        {
            get => _tags;
            private set => SetProperty(ref _tags, value);
        }

        public int SleepId { get; private set; }

        /// <summary>
        /// Ids come out in Tags order, not in the order passed to Init, and before Init this is an
        /// empty array.
        /// </summary>
        public int[] SelectedTagIds => Tags?.Where(x => x.IsSelected).Select(x => x.Id).ToArray() ?? new int[0];
    }
}
