using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XamarinForms.Core.Helpers;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Views;
using Xamarin.Essentials;

namespace GallaNix.Areas.SleepNorms.Views
{
    public partial class SleepNormsEditorPage : ShellContentPage
    {

        private readonly AdvBanner _banner;

        public SleepNormsEditorPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.CreateBackButton();
            }

            // Paid users get no banner and no subscriptions.
            if (!App.IsFullVersion)
            {

                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = (Connectivity.NetworkAccess == NetworkAccess.Internet)
                };

                // Row 2 of grdRoot places the banner at the bottom of the page.
                Grid.SetRow(_banner, 2);
                grdRoot.Children.Add(_banner);

                // Static Connectivity event holds a reference to this page; nothing shown
                // unsubscribes it.
                Connectivity.ConnectivityChanged += this.Connectivity_ConnectivityChanged;
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, this.OnCheckAdv);
            }

        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only subscribed when the banner was created, so _banner is never null here.
            _banner.CheckBannerVisibility();
        }

        private void OnCheckAdv()
        {
            _banner.CheckBannerVisibility();
        }
    }
}
