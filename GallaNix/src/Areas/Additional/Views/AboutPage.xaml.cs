using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Additional.Views
{
    public partial class AboutPage : ShellContentPage
    {
        private readonly AdvBanner _banner;

        public AboutPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.CreateBackButton();
            }

            // Full-version users get no banner: _banner stays null and neither handler is
            // subscribed, so the handlers only run when a banner exists.
            if (App.IsFullVersion == false)
            {
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
                };

                // The banner goes in row 1 of grdRoot, and its first visibility follows the
                // current internet access.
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
