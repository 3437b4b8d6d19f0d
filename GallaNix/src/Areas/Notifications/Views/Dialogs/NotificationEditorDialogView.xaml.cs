using GallaNix.Infrastructure.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Notifications.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationEditorDialogView : PopupPage
    {        
        public NotificationEditorDialogView(bool? forSleep = null)
        {
            InitializeComponent();
            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);
            ctrlTitle.PopupRootView = grdRoot;
            ((NotificationEditorDialogViewModel)BindingContext).Init(forSleep);
            // Sliding in and out from the bottom matches the bottom-sheet look applied above.
            Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Bottom, PositionOut = MoveAnimationOptions.Bottom };
        }
    }
}
