/*
 * Builds the billing page. InitializeComponent loads its XAML, which is compiled at build time
 * because of the XamlCompilation attribute.
 */
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.ContentPage;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Billing.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingPage
    {
        public BillingPage()
        {
            InitializeComponent();
        }
    }
}
