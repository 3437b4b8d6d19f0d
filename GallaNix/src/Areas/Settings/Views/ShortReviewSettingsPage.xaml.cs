using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using System;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Settings.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShortReviewSettingsPage : ShellContentPage
	{
		/// <summary>
		/// Null when App.IsFullVersion is true. Both handlers that read it are subscribed only when
		/// it is created, so they never see null.
		/// </summary>
		readonly AdvBanner _banner;
		
		public ShortReviewSettingsPage()
		{
			InitializeComponent();

			if (Device.RuntimePlatform == Device.iOS)
			{
				this.CreateBackButton();
			}

			// Initial visibility follows current internet access; later connectivity changes or
			// CheckAdv events re-check it.
			if (!App.IsFullVersion)
			{
				_banner = new AdvBanner(AdMobKeys.BannerKey, GallaNix.Resources.ColorsNew.GrayPageBackgroundLight, GallaNix.Resources.ColorsNew.PageBackgroundDark)
					{
						IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
						VerticalOptions = LayoutOptions.EndAndExpand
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
		
		void OnCheckAdv()
		{
			AdmobBannerHelper.CheckBannerVisibility(_banner);
		}

		/// <summary>
		/// BindingContext must be a ShortReviewStatsSettingsViewModel. Any other type makes the
		/// cast throw.
		/// </summary>
		void ScrollView_OnScrolled(object sender, ScrolledEventArgs e)
		{
			((ShortReviewStatsSettingsViewModel)BindingContext).ScrollStarted();
		}

		void CustomScrollView_OnScrollEnded(object sender, EventArgs e)
		{
			((ShortReviewStatsSettingsViewModel)BindingContext).ScrollEnded();
		}
	}
}
