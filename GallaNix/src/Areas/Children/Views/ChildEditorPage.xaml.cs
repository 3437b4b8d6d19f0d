using System;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Children.Views {
    public partial class ChildEditorPage : ShellContentPage {
        /// <summary>
        /// Stays null in the full version; both handlers are attached only after it is created, so
        /// they never receive null.
        /// </summary>
        private readonly AdvBanner _banner;
        
        public ChildEditorPage() {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS") {
                this.CreateBackButton();
            }

            if (!App.IsFullVersion) {
                // Starts visible only with internet access; later connectivity changes and the
                // check event recheck its visibility.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.WhitePageBackgroundLight, ColorsNew.PageBackgroundDark) {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
                };
                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);
                
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, (Action)OnCheckAdv);
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e) => AdmobBannerHelper.CheckBannerVisibility(_banner);
        private void OnCheckAdv() => AdmobBannerHelper.CheckBannerVisibility(_banner);
    }
}
