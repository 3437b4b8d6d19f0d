/*
 * Grid subclass whose constructor loads its content from the companion XAML markup.
 */
using Xamarin.Forms;

namespace XamarinForms.Core.Controls.BottomSheets
{
    public partial class BottomSheetItemViewIos : Grid
    {
        public BottomSheetItemViewIos ()
        {
            InitializeComponent();
        }
    }
}
