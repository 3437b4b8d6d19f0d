/*
 * Backs a popup dialog that creates or renames a sleep place. Init must run first: it stores the
 * place id and original header, seeds Comment with that header and refreshes IsValid. On save, a
 * duplicate header shows a localized error and leaves the popup open. Otherwise the place is built
 * or loaded, stored on a background thread, and the popup is closed.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using Rg.Plugins.Popup.Services;
using Container = Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Models;

using Command = Xamarin.CommunityToolkit.ObjectModel.AsyncCommand;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
    public sealed class SleepPlaceEditorDialogViewModel : NotifyObject
    {
        private int _placeId;
        private string _originalHeader;
        private readonly ISleepPlacesFacade _sleepPlacesFacade;
        private string _comment;

        public void Init(int placeId, string originalHeader)
        {
            _placeId = placeId;
            _originalHeader = originalHeader;
            Comment = originalHeader;
            // Comment's setter already raises this, so this call raises it again.
            OnPropertyChanged(nameof(IsValid));
        }
        public SleepPlaceEditorDialogViewModel()
        {
            _sleepPlacesFacade = Container.FastContainer.Resolve<ISleepPlacesFacade>();
        }
        public ICommand SaveCommand => new Command(OnSave);

        private async Task OnSave()
        {
            if (!IsValid)
            {
                return;
            }
            // A duplicate header returns before PopAsync, so the user can edit and try again.
            if (_sleepPlacesFacade.HasEqualsByHeader(Comment))
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.KnowledgeBase_SleepPlace_Error_Equals, "");
                return;
            }
            SleepPlaceDb placeToSave;
            // Id 0 means a new place, which gets Order 0.
            if (_placeId == 0)
            {
                placeToSave = new SleepPlaceDb
                {
                    Header = Comment,
                    Order = 0
                };
            }
            else
            {
                placeToSave = _sleepPlacesFacade.GetById(_placeId);
                if (placeToSave != null)
                {
                    placeToSave.Header = Comment;
                }
            }
            // If an existing id is not found, nothing is written and IsSuccessSave stays false,
            // but the popup still closes.
            if (placeToSave != null)
            {
                await Task.Run(() => { _sleepPlacesFacade.AddOrUpdatePlace(placeToSave, true); });
                IsSuccessSave = true;
            }
            await PopupNavigation.Instance.PopAsync(true);
        }

        public string Comment
        {
            get => _comment;
            set
            {
                SetProperty(ref _comment, value, nameof(Comment));
                // IsValid depends on Comment, so bindings must be told it changed too.
                OnPropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// After Init(5, "Bed"), Comment is "Bed", so IsValid stays false until the text changes to
        /// something non-empty.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Comment) && _originalHeader != Comment;
        public bool IsSuccessSave { get; private set; }
    }
}
