using GallaNix.Infrastructure.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Resources;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SleepPlaceEditorDialog
	{
        public SleepPlaceEditorDialog(int placeId, string placeHeader)
        {
            // Must run first, because the named controls used below are only assigned here.
            InitializeComponent();

            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);

            ctrlTitle.InitRootControl(grdRoot);

            ((SleepPlaceEditorDialogViewModel)BindingContext).Init(placeId, placeHeader);

            // A null or empty header means add mode; any other header means an existing place is
            // being edited.
            if (string.IsNullOrEmpty(placeHeader))
            {
                ctrlTitle.Title = LocalizedResources.SleepPlace_Add_Header;
                btnSave.Text = LocalizedResources.Add_Verb;
            }
            else
            {
                ctrlTitle.Title = LocalizedResources.SleepPlace_Edit_Header;
                btnSave.Text = LocalizedResources.Edit_Verb;
            }

            // Slides in and out from the bottom to match the bottom-sheet layout.
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };
        }
    }
}
