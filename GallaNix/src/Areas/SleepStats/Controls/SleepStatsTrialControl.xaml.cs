/*
 * Code-behind for a StackLayout view whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepStatsTrialControl : StackLayout
    {
        public SleepStatsTrialControl()
        {
            // Creates the XAML-declared children; they don't exist until this call.
            InitializeComponent();
        }
    }
}
