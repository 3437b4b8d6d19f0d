using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;
using GallaNix.Areas.SleepStats.Controls.Chart;
using GallaNix.Areas.SleepStats.Controls.Diagram;
using GallaNix.Areas.SleepStats.Controls.DiagramWithEvents;
using GallaNix.Areas.SleepStats.Controls.SleepWakeRelation;
using GallaNix.Areas.SleepStats.Controls.Table;
using GallaNix.Areas.SleepStats.Controls.WeekReviewText;
using GallaNix.Areas.SleepStats.ViewModels;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;

namespace GallaNix.Areas.SleepStats.Views
{
    public partial class SleepStatsPage : ShellContentPage
    {
        private readonly AdvBanner _banner;

        /// <summary>
        /// Every subscription made here is undone in OnDisappearing, so handlers run only while the
        /// page is shown; add any new one to both. The ! means BindingContext must already be a
        /// SleepStatsViewModel, or this throws.
        /// </summary>
        protected override void OnAppearing()
        {
            EventAggregator.Current.Subscribe<bool>(EventAggregatorKeys.SleepStatsToolbarUpdateKey, OnUpdateToolbar);
            (BindingContext as SleepStatsViewModel)!.NeedRefreshControlsEvent += OnNeedRefreshControls;
            
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            EventAggregator.Current.Unsubscribe<bool>(EventAggregatorKeys.SleepStatsToolbarUpdateKey);
            (BindingContext as SleepStatsViewModel)!.NeedRefreshControlsEvent -= OnNeedRefreshControls;

            base.OnDisappearing();
        }

        public SleepStatsPage()
        {
            InitializeComponent();

            // Only without the full version are the banner and its connectivity and CheckAdvKey
            // handlers set up. In the full version _banner stays null and neither handler is
            // registered.
            if (!App.IsFullVersion)
            {
                // Starts visible only with internet access; later changes go through
                // AdmobBannerHelper.CheckBannerVisibility.
                _banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.WhitePageBackgroundLight, ColorsNew.PageBackgroundDark)
                {
                    IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
                };

                Grid.SetRow(_banner, 1);
                grdRoot.Children.Add(_banner);

                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                
                EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
            }
        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }

        private void OnCheckAdv()
        {
            AdmobBannerHelper.CheckBannerVisibility(_banner);
        }

        /// <summary>
        /// Only containers whose content is loaded are reset, and the rest are skipped. The chart
        /// and week review text roots also get OnAppearing, called before their reset.
        /// </summary>
        private void OnNeedRefreshControls(object sender, EventArgs e)
        {
            if (ctrlWeekReviewContainer.IsLoaded)
            {
                (ctrlWeekReviewContainer.Content as WeekReviewRootControl)?.ResetLastUpdate();
            }

            if (ctrlDiagramContainer.IsLoaded)
            {
                (ctrlDiagramContainer.Content as DiagramRootControl)?.ResetLastUpdate();
            }

            if (ctrlDiagramEventsContainer.IsLoaded)
            {
                (ctrlDiagramEventsContainer.Content as DiagramWithEventsRootControl)?.ResetLastUpdate();
            }

            if (ctrlDiagramMonthContainer.IsLoaded)
            {
                (ctrlDiagramMonthContainer.Content as SleepWakeRelationRoot)?.ResetLastUpdate();
            }

            if (ctrlChartContainer.IsLoaded)
            {
                if (ctrlChartContainer.Content is ChartRootControl chartRoot)
                {
                    chartRoot.OnAppearing();
                    chartRoot.ResetLastUpdate();
                }
            }

            if (ctrlWeekReviewTextContainer.IsLoaded)
            {
                if (ctrlWeekReviewTextContainer.Content is WeekReviewTextRoot weekReviewTextRoot)
                {
                    weekReviewTextRoot.OnAppearing();
                    weekReviewTextRoot.ResetLastUpdate();
                }
            }
        }

        private void OnUpdateToolbar(bool isSettingsVisible)
        {
            // Clearing first lets every event rebuild the toolbar without duplicating items. The
            // mode item is always added, and the settings item only when isSettingsVisible.
            ToolbarItems.Clear();

            var tbSelectedMode = new ToolbarItem();
            tbSelectedMode.SetBinding(MenuItem.TextProperty, nameof(SleepStatsViewModel.SelectedStatsName));
            // Commands are bound OneTime, so a later replacement of these view model properties is
            // not picked up; the mode name text does follow changes.
            tbSelectedMode.SetBinding(MenuItem.CommandProperty, new Binding(nameof(SleepStatsViewModel.ShowChangeModeMenuCommand), BindingMode.OneTime));
            ToolbarItems.Add(tbSelectedMode);

            if (isSettingsVisible)
            {
                var tbSettings = new ToolbarItem
                {
                    IconImageSource = Icons.SettingsMenuIcon,
                };
                tbSettings.SetBinding(MenuItem.CommandProperty, new Binding(nameof(SleepStatsViewModel.GoToStatsSettingsCommand), BindingMode.OneTime));
                ToolbarItems.Add(tbSettings);
            }
        }
    }
}
