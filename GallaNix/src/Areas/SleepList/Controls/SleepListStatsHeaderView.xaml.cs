/*
 * Xamarin.Forms content view whose constructor loads its XAML-declared layout via
 * InitializeComponent.
 */
using Xamarin.Forms;

namespace GallaNix.Areas.SleepList.Controls
{
    public partial class SleepListStatsHeaderView : ContentView
    {
        public SleepListStatsHeaderView()
        {
            InitializeComponent();
        }
    }
}
