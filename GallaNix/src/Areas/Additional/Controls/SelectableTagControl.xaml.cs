/*
 * Code-behind for a Frame-derived Xamarin.Forms control whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Additional.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableTagControl : Frame
    {
        public SelectableTagControl()
        {
            // Loads the XAML-declared content into this Frame.
            InitializeComponent();
        }
    }
}
