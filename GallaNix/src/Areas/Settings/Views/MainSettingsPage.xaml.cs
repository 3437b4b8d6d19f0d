using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using System;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;
using Device = Xamarin.Forms.Device;

namespace GallaNix.Areas.Settings.Views
{
    public partial class MainSettingsPage : ShellContentPage
    {
        /// <summary>
        /// Stays null in the full version.
        /// </summary>
        private readonly AdvBanner _banner;

        public MainSettingsPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
                this.CreateBackButton();

            // The banner and both handlers are set up only in the non-full version, so the
            // handlers never run with a null _banner.
            if (!App.IsFullVersion)
            {
                // Visibility starts from current internet access. Later connectivity changes and
                // CheckAdvKey events recheck it through the helper.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand
                };

                Xamarin.Forms.Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);
                Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }

        private void OnCheckAdv()
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }
    }
}
