using GallaNix.Areas.TimeCalc.ViewModels;
using GallaNix.Infrastructure.Helpers;
using System;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.TimeCalc.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimeCalcPage : ShellContentPage
	{
		/// <summary>
		/// Stays null in the full version, where neither handler is subscribed, so the handlers
		/// never receive a null banner.
		/// </summary>
		private readonly AdvBanner _banner;

		public TimeCalcPage()
		{
			InitializeComponent();

			if (Device.RuntimePlatform == Device.iOS)
			{
				this.CreateBackButton();
			}

			if (!App.IsFullVersion)
			{
				// Starts visible only with internet access; later changes in connectivity or ad
				// state go through CheckBannerVisibility.
				_banner = new AdvBanner(AdMobKeys.BannerKey, GallaNix.Resources.ColorsNew.GrayPageBackgroundLight, GallaNix.Resources.ColorsNew.PageBackgroundDark)
				{
					IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet
				};

				Grid.SetRow(_banner, 2);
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
	}
}
