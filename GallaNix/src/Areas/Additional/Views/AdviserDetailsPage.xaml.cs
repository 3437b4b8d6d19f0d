using GallaNix.Infrastructure.Helpers;

using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Additional.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdviserDetailsPage : ShellContentPage
    {
        /// <summary>
        /// Stays null in the full version; both handlers are attached only when it is created, so
        /// they never receive a null banner.
        /// </summary>
        private readonly AdvBanner _banner;
        public AdviserDetailsPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.CreateBackButton();
            }

            if (!App.IsFullVersion)
            {
                _banner = new AdvBanner(AdMobKeys.BannerKey, GallaNix.Resources.ColorsNew.WhitePageBackgroundLight, GallaNix.Resources.ColorsNew.PageBackgroundDark);

                // Initial visibility follows current internet access; later changes arrive through
                // the two handlers subscribed below.
                _banner.IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet;
                // The banner occupies row 1 of grdRoot.
                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);

                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }

        private void OnCheckAdv()
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }
    }
}
