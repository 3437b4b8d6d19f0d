/*
 * A Grid view whose children come from its paired XAML, built when constructed.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls.BottomSheets.Models;

namespace XamarinForms.Core.Controls.BottomSheets
{
    public partial class BottomSheetItemWithIconViewIos : Grid
    {
        public BottomSheetItemWithIconViewIos()
        {
            // Named XAML elements stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
