using System;

using Xamarin.Forms;
using XamarinForms.Core.Controls;
using Xamarin.Forms.Xaml;
using GallaNix.Resources;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Controls.Toolbars;
using GallaNix.Areas.SleepList.Infrastructure;
using GallaNix.Areas.SleepList.ViewModels;
using Xamarin.Essentials;
using XamarinForms.Core.Helpers;

namespace GallaNix.Areas.SleepList.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListPage
    {
        /// <summary>
        /// Stays null in the full version. The two handlers below are only attached when it is
        /// created, so they never see it null.
        /// </summary>
        private readonly AdvBanner _banner;

        public SleepListPage()
        {
            InitializeComponent();

            var addSleepButton = new ToolbarItem
            {
                Text = LocalizedResources.SleepList_AddSleep
            };

            // With OneTime, the command is read when the binding context is applied, and later
            // changes to that property are not tracked.
            addSleepButton.SetBinding(ToolbarItem.CommandProperty, new Binding("AddSleepToolbarCommand", BindingMode.OneTime));
            ToolbarItems.Add(addSleepButton);

            // The alarm button sits between the add and share buttons, and only on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var showNotificationListButton = new ToolbarItem
                {
                    IconImageSource = Icons.AlarmIcon
                };

                showNotificationListButton.SetBinding(ToolbarItem.CommandProperty, new Binding("GoToNotificationListCommand", BindingMode.OneTime));
                ToolbarItems.Add(showNotificationListButton);
            }

            var shareSleepReportButton = new ToolbarItem
            {
                IconImageSource = "ic_share"
            };

            shareSleepReportButton.SetBinding(ToolbarItem.CommandProperty, new Binding("GoToExcelReportCommand", BindingMode.OneTime));
            ToolbarItems.Add(shareSleepReportButton);

            // The banner, the connectivity handler and the ad-check subscription exist only in the
            // non-full version.
            if (App.IsFullVersion == false)
            {
                // The starting visibility follows current internet access. Later changes go
                // through AdmobBannerHelper.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.WhitePageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
                };

                Grid.SetRow(_banner, 3);
                grdRoot.Children.Add(_banner);

                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }

        void OnCheckAdv() => AdmobBannerHelper.CheckBannerVisibility(_banner);
    }
}
