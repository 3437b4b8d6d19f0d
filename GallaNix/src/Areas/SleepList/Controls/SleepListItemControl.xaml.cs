/*
 * Code-behind for a list item view; its constructor only loads the layout declared in XAML.
 */
using GallaNix.Areas.SleepList.ViewModels.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Controls
{
    public partial class SleepListItemControl : ContentView
    {
        public SleepListItemControl()
        {
            InitializeComponent();
        }
	}
}
