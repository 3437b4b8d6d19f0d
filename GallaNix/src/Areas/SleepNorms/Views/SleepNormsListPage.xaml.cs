using System;
using GallaNix.Areas.SleepNorms.ViewModels;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.SleepNorms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepNormListPage
    {
        /// <summary>
        /// Stays null in the full version.
        /// </summary>
        readonly AdvBanner _banner;

        public SleepNormListPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
                this.CreateBackButton();
            if (!App.IsFullVersion)
            {
                // Initial visibility comes from the current network state; later changes reach the
                // banner only through the two handlers below.
                _banner = new AdvBanner(AdMobKeys.BannerKey,
                    ColorsNew.GrayPageBackgroundLight,
                    ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
                };
                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);

                // Handlers are subscribed only when the banner exists, so both can use _banner
                // without a null check.
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            _banner.CheckBannerVisibility();
        }

        void OnCheckAdv()
        {
            _banner.CheckBannerVisibility();
        }
    }
}
