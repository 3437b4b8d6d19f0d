/*
 * Shows the sleep editor page and, in builds without the full version, an ad banner whose
 * visibility follows connectivity changes and the CheckAdvKey event. The constructor adds the
 * banner and attaches its handlers. OnAppearing and OnDisappearing attach and detach those
 * handlers as the page is shown and hidden. The page only listens for the toolbar event while it
 * is shown, and rebuilds its toolbar from the bool that event carries.
 */
using GallaNix.Infrastructure.Helpers;
using GallaNix.Areas.SleepEditor.ViewModels;
using GallaNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.SleepEditor.Views
{
    public partial class SleepEditorPage : ShellContentPage
    {
        /// <summary>
        /// Stays null when App.IsFullVersion is true, so the lifecycle methods check it first; the
        /// two handlers that use it are only attached after it has been created.
        /// </summary>
        readonly AdvBanner _banner;

        protected override void OnAppearing()
        {
            EventAggregator.Current.Subscribe<bool>(EventAggregatorKeys.UpdateSleepEditorToolbar, OnUpdateToolbar);

            if (_banner != null)
            {
                // Removing before adding keeps exactly one handler, since the constructor already
                // attached one before the first appearance.
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                // The same remove-then-add pattern stops OnCheckAdv from being subscribed twice.
                EventAggregator.Current.Unsubscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
                _banner.CheckBannerVisibility();
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            EventAggregator.Current.Unsubscribe<bool>(EventAggregatorKeys.UpdateSleepEditorToolbar);

            if (_banner != null)
            {
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                EventAggregator.Current.Unsubscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }

            base.OnDisappearing();
        }

        public SleepEditorPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.CreateBackButton();
            }

            if (!App.IsFullVersion)
            {
                // Starts visible only with Internet access; CheckBannerVisibility then keeps it in
                // step.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.WhitePageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
                };

                Grid.SetRow(_banner, 3);

                grdRoot.Children.Add(_banner);

                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            _banner.CheckBannerVisibility();
        }

        private void OnCheckAdv()
        {
            _banner.CheckBannerVisibility();
        }

        private void OnUpdateToolbar(bool canDelete)
        {
            // Clearing first means repeated events never stack items, and a false value leaves the
            // toolbar empty.
            ToolbarItems.Clear();

            if (canDelete)
            {
                var appearToolbarItem = new ToolbarItem
                {
                    Text = LocalizedResources.Common_Remove,
                };

                // The binding gives only a path, so the command is looked up as RemoveSleepCommand
                // on the item's binding context.
                appearToolbarItem.SetBinding(MenuItem.CommandProperty, nameof(SleepEditorViewModel.RemoveSleepCommand));

                ToolbarItems.Add(appearToolbarItem);
            }
        }
    }
}
