using System;
using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Settings.Views
{
    public partial class SettingsKnowledgeBasePage : ShellContentPage
    {
        /// <summary>
        /// Stays null in the full version; the handlers below are subscribed only when it is set,
        /// so they never receive null.
        /// </summary>
        private readonly AdvBanner _banner;
        public SettingsKnowledgeBasePage()
        {
            InitializeComponent();

            // Back button is created only on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.CreateBackButton();
            }

            if (!App.IsFullVersion)
            {
                // Starts visible only with internet access; the two handlers re-check visibility
                // whenever connectivity changes or the check-adv event is published.
                _banner = new AdvBanner(AdMobKeys.BannerKey,
                    ColorsNew.GrayPageBackgroundLight,
                    ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };

                Grid.SetRow(_banner, 4);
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
        /// Scroll handlers require BindingContext to be a KnowledgeBaseSettingsViewModel; any other
        /// value makes the cast throw.
        /// </summary>
        private void ScrollPlaces_OnScrolled(object sender, ScrolledEventArgs e)
        {
            ((KnowledgeBaseSettingsViewModel)BindingContext).PlacesScrollStarted();
        }

        private void ScrollPlaces_OnScrollEnded(object sender, EventArgs e)
        {
            ((KnowledgeBaseSettingsViewModel)BindingContext).PlacesScrollEnded();
        }

        private void ScrollTags_OnScrolled(object sender, ScrolledEventArgs e)
        {
            ((KnowledgeBaseSettingsViewModel)BindingContext).TagsScrollStarted();
        }

        private void ScrollTags_OnScrollEnded(object sender, EventArgs e)
        {
            ((KnowledgeBaseSettingsViewModel)BindingContext).TagsScrollEnded();
        }
    }
}
