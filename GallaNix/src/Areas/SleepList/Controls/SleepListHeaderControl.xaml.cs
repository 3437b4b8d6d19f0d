/*
 * Code-behind for a ContentView whose layout is defined in XAML and compiled at build time.
 */
using GallaNix.Areas.SleepList.ViewModels.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListHeaderControl : ContentView
    {
        public SleepListHeaderControl()
        {
            // Builds the child elements declared in XAML; without this call the view renders
            // empty.
            InitializeComponent();
        }
    }
}
