using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using System;
using XamarinForms.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls;
using Xamarin.Essentials;
using GallaNix.Resources;
using XamarinForms.Core.Helpers;

namespace GallaNix.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppearanceSettingsPage : ShellContentPage
    {
        readonly AdvBanner _banner;

        public AppearanceSettingsPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
                this.CreateBackButton();

            // The banner and both handlers are set up only outside the full version, so the
            // handlers never run with a null _banner.
            if (App.IsFullVersion == false)
            {
                // Starts visible only with internet access. Later connectivity changes and
                // CheckAdvKey events recheck visibility.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };

                // Row 1 of grdRoot holds the banner.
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
