/*
 * Xamarin.Forms view whose layout is defined in its paired XAML.
 */
using Xamarin.Forms;

namespace GallaNix.Areas.SleepList.Controls
{
    public partial class SleepListFutureItemControl : ContentView
    {
        public SleepListFutureItemControl()
        {
            // Loads the XAML-declared content; named elements are usable only afterwards.
            InitializeComponent();
        }
    }
}
