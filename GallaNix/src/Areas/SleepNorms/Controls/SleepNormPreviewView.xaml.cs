/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepNorms.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepNormPreviewView : ContentView
    {
        public SleepNormPreviewView()
        {
            // Builds the XAML-defined content; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
