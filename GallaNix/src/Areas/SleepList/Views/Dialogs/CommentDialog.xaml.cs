using GallaNix.Areas.SleepList.ViewModels.Dialogs;
using GallaNix.Infrastructure.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;

namespace GallaNix.Areas.SleepList.Views.Dialogs
{
    public partial class CommentDialog : PopupPage
    {
        public CommentDialog(int sleepId, string sleepComment)
        {
            // Must run first, since it creates grdRoot, bxBackground and ctrlTitle, which the
            // calls below use.
            InitializeComponent();

            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);
            ctrlTitle.InitRootControl(grdRoot);

            ((CommentDialogViewModel)BindingContext).Init(sleepId, sleepComment);

            // Slides in and out from the bottom, matching the bottom-sheet appearance set above.
            Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Bottom, PositionOut = MoveAnimationOptions.Bottom };
        }
    }
}
