using System;
using GallaNix.Resources;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;
using Xamarin.Essentials;
using GallaNix.Infrastructure.Helpers;
using XamarinForms.Core.Controls;

namespace GallaNix.Areas.Additional.Views
{
	public partial class AdvisersPage
    {
        /// <summary>
        /// Stays null in the full version.
        /// </summary>
        private readonly AdvBanner _banner;

		public AdvisersPage()
		{
			InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.CreateBackButton();
            }

            if (!App.IsFullVersion)
            {
                // The banner starts visible only with internet access; later changes are rechecked
                // on connectivity events and the CheckAdvKey message.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.WhitePageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
                };
                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);

                // Handlers are attached only when a banner was created, so _banner is never null
                // when they run.
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                XamarinForms.Core.Helpers.EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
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
