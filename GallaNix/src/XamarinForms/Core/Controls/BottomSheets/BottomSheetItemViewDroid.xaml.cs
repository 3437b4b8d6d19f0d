/*
 * Declares a Xamarin.Forms content view whose constructor builds its elements through
 * InitializeComponent.
 */
using Xamarin.Forms;

namespace XamarinForms.Core.Controls.BottomSheets {
    public partial class BottomSheetItemViewDroid : ContentView {
        
        public BottomSheetItemViewDroid() {
            this.InitializeComponent();
        }
    }
}
