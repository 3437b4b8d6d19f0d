using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Dialogs;

public partial class TagEditorDialog
{
    public TagEditorDialog(SleepTagDb tag)
    {
        InitializeComponent();

        DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);

        ctrlTitle.InitRootControl(grdRoot);

        // BindingContext comes from the XAML; the cast throws if it is not a
        // TagEditorDialogViewModel.
        var vm = (TagEditorDialogViewModel)BindingContext;
        vm.Init(tag);

        // Id 0 marks a tag not yet saved, so the dialog reads as adding; any other id reads as
        // editing.
        if (tag.Id == 0)
        {
            ctrlTitle.Title = LocalizedResources.NewTag;
            btnSave.Text = LocalizedResources.Add_Verb;
        }
        else
        {
            ctrlTitle.Title = LocalizedResources.EditTag;
            btnSave.Text = LocalizedResources.Edit_Verb;
        }

        Animation = new MoveAnimation
        {
            PositionIn = MoveAnimationOptions.Bottom,
            PositionOut = MoveAnimationOptions.Bottom
        };
    }
}
