/*
 * Backs a content view defined in XAML, which is compiled at build time and loaded when
 * constructed.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListStatItemView : ContentView
    {
        public SleepListStatItemView()
        {
            // Builds the child elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
