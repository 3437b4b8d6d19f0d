/*
 * A Grid whose contents are declared in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepEditor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepEditorCommonControl : Grid
    {
        public SleepEditorCommonControl()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }

    }

}
