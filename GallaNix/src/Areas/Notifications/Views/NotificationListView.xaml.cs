/*
 * Builds the notification list page. On iOS it adds a back button. When the app is not the full
 * version, it places an ad banner in row 1 of grdRoot, shown at first only with internet access.
 * Connectivity changes and the CheckAdvKey aggregator event both make the banner recheck its
 * visibility. These handlers are attached in the constructor, re-attached on appearing and
 * detached on disappearing.
 */
using GallaNix.Infrastructure.Helpers;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Notifications.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationListView : ShellContentPage
    {
        /// <summary>
        /// Stays null in the full version, so the null checks below decide whether any handler is
        /// attached.
        /// </summary>
        readonly AdvBanner _banner;

        public NotificationListView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
                this.CreateBackButton();


            if (!App.IsFullVersion)
            {
                _banner = new AdvBanner(AdMobKeys.BannerKey, GallaNix.Resources.ColorsNew.GrayPageBackgroundLight, GallaNix.Resources.ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
                };
                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        protected override void OnAppearing()
        {
            if (_banner != null)
            {
                // Removing before adding keeps a single connectivity handler even though the
                // constructor already attached one. The aggregator subscription repeats the same
                // pattern.
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                EventAggregator.Current.Unsubscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (_banner != null)
            {
                // While hidden the page ignores both events until OnAppearing attaches them again.
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                EventAggregator.Current.Unsubscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }

            base.OnDisappearing();
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Reached only when _banner is non-null, because the handler is attached only in that
            // case.
            _banner.CheckBannerVisibility();
        }

        private void OnCheckAdv()
        {
            _banner.CheckBannerVisibility();
        }
    }
}
