/*
 * Popup view model for editing one sleep's comment. The opener calls Init with the sleep id and
 * current text, and the popup binds Comment. Save writes the comment through the sleep facade and
 * then closes the popup.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Infrastructure.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Models;

namespace GallaNix.Areas.SleepList.ViewModels.Dialogs
{
    public sealed class CommentDialogViewModel : NotifyObject
    {
        private int _sleepId;

        /// <summary>
        /// Must run before SaveCommand executes; otherwise the update targets sleep id 0 with a
        /// null comment.
        /// </summary>
        public void Init(int sleepId, string comment)
        {
            _sleepId = sleepId;
            Comment = comment;
        }

        public CommentDialogViewModel()
        {
            _sleepFacade = FastContainer.Resolve<ISleepFacade>();
        }

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand SaveCommand => new AsyncCommand(OnSave);

        async Task OnSave()
        {
            // The update runs on a thread-pool thread. If it throws, the await rethrows and
            // PopAsync below is never reached, so the popup stays open.
            await Task.Run(() =>
            {
                _sleepFacade.UpdateSleepComment(_sleepId, Comment);
            });
            
            // Pops the topmost popup on the stack, with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }
        
        private string _comment;

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        private readonly ISleepFacade _sleepFacade;
    }
}
