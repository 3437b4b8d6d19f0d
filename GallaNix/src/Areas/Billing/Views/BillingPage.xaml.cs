/*
 * Sets up the billing page from its XAML markup, adding a back button only when running on iOS.
 */
using XamarinForms.Core.Views;
using GallaNix.Infrastructure.Helpers;
using Xamarin.Forms;

namespace GallaNix.Areas.Billing.Views {
    public partial class BillingPage : ShellContentPage {
        public BillingPage() {
            this.InitializeComponent();

            // Other platforms get no back button from this constructor.
            if ( Device.RuntimePlatform == "iOS" ) {
                this.CreateBackButton();
            }
        }
    }
}
