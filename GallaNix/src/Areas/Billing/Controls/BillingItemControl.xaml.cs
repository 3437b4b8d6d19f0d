/*
 * Code-behind for a Frame control whose content is defined in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Billing.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingItemControl : Frame
    {
        public BillingItemControl()
        {
            // Builds the XAML-defined children, so any x:Name fields stay null until this runs.
            InitializeComponent();
        }
    }
}
