/*
 * Content view whose layout comes from its XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListWakeView : ContentView
    {
        public SleepListWakeView()
        {
            // Builds the XAML-declared children; without this call the view shows nothing.
            this.InitializeComponent();
        }
    }
}
