using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Settings.Views
{
    public partial class SleepListStatsSettingsPage : ShellContentPage
    {
        /// <summary>
        /// Stays null in the full version; the handlers below are attached only when it is set, so
        /// they never see it null.
        /// </summary>
        private readonly AdvBanner _banner;
        
        public SleepListStatsSettingsPage()
        {
            InitializeComponent();
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.CreateBackButton();
            }

            if (!App.IsFullVersion)
            {
                // Starts visible only with internet access at construction; later network changes
                // and check-ad events re-evaluate visibility.
                var banner = new AdvBanner(
                    AdMobKeys.BannerKey,
                    GallaNix.Resources.ColorsNew.GrayPageBackgroundLight,
                    GallaNix.Resources.ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };

                _banner = banner;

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

        /// <summary>
        /// BindingContext must be a SleepListSettingsViewModel here and in the scroll-end handler;
        /// another type throws InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        private void ScrollView_OnScrolled(object sender, ScrolledEventArgs e)
        {
            ((SleepListSettingsViewModel)BindingContext).ScrollStarted();
        }

        private void CustomScrollView_OnScrollEnded(object sender, System.EventArgs e)
        {
            ((SleepListSettingsViewModel)BindingContext).ScrollEnded();
        }
    }
}
