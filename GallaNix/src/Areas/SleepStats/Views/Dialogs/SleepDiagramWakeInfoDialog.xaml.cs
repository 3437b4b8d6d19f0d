using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepDiagramWakeInfoDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Constructors
        public SleepDiagramWakeInfoDialog(SleepDayDiagramWake wake)
        {
            // Named elements such as grdRoot stay null until this runs, so it must come first.
            InitializeComponent();

            DialogHelper.SetContentBottomSheetAppearance(this.grdRoot, this.bxBackground);

            this.ctrlTitle.PopupRootView = this.grdRoot;
            // HH is a 24-hour clock, so a wake past midnight reads like 23:40 - 00:15.
            this.lblInterval.Text = $"{wake.StartDate:HH:mm} - {wake.EndDate:HH:mm}";
            this.lblDuration.Text = $"({StringHelper.GetDurationString(TimeSpanHelper.GetDuration(wake.StartDate, wake.EndDate))})";
            // Slides in and out from the bottom to match the bottom-sheet look set above.
            this.Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
            };
        }
        #endregion
    }
}
