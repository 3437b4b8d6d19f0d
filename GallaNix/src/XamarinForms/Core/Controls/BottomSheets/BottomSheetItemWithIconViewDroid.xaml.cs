/*
 * Grid-based bottom sheet item whose child views are declared in paired XAML markup.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls.BottomSheets.Models;

namespace XamarinForms.Core.Controls.BottomSheets
{
    public partial class BottomSheetItemWithIconViewDroid : Grid
    {
        public BottomSheetItemWithIconViewDroid()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
