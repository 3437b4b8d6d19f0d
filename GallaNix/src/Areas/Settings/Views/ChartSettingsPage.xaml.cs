using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Settings.Views
{
    public partial class ChartSettingsPage : ShellContentPage
    {
        /// <summary>
        /// Stays null in the full version; both handlers below are attached only when a banner is
        /// created, so they never receive null.
        /// </summary>
        readonly AdvBanner _banner;

        public ChartSettingsPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
                this.CreateBackButton();

            if (!App.IsFullVersion)
            {
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };

                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);

                // IsVisible above reflects only the network state at construction, so visibility
                // is rechecked whenever connectivity changes.
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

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
