using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDialog
    {
        public MessageDialog(DialogType dialogType, string title, string message)
        {
            // Must run first: frmRoot, img and the labels are only assigned by
            // InitializeComponent, so touching them earlier throws.
            InitializeComponent();

            // Any other DialogType matches no case, leaving the XAML defaults for background and
            // icon.
            switch (dialogType)
            {
                case DialogType.Error:
                    // The background follows the app theme, switching between the light and dark
                    // colour when the theme changes.
                    frmRoot.SetAppThemeColor(BackgroundColorProperty, Colors.ErrorColorLight, Colors.ErrorColorDark);
                    img.Source = Icons.ErrorIcon;
                    break;

                case DialogType.Success:
                    frmRoot.SetAppThemeColor(BackgroundColorProperty, Colors.SuccessColorLight, Colors.SuccessColorDark);
                    img.Source = Icons.SuccessIcon;
                    break;

                case DialogType.Warning:
                    frmRoot.SetAppThemeColor(BackgroundColorProperty, Colors.WarningColorLight, Colors.WarningColorDark);
                    img.Source = Icons.ErrorIcon;
                    break;
            }

            lblTitle.Text = title;
            lblMessage.Text = message;
        }
    }
}
