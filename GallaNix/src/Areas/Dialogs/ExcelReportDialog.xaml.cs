using GallaNix.Infrastructure.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Dialogs
{
    /// <summary>
    /// The Excel report bottom sheet opened from the sleep list; its XAML creates the
    /// ExcelReportDialogViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExcelReportDialog : PopupPage
    {
        public ExcelReportDialog()
        {
            InitializeComponent();

            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);
            ctrlTitle.InitRootControl(grdRoot);

            Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Bottom, PositionOut = MoveAnimationOptions.Bottom };
        }
    }
}
