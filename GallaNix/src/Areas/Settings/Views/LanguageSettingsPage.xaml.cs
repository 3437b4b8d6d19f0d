using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Settings.Views
{
	public partial class LanguageSettingsPage : ShellContentPage
	{
		#region Fields

		private readonly AdvBanner _banner;

		#endregion

		#region Constructors

		public LanguageSettingsPage()
		{
			InitializeComponent();

			// Without the full version _banner stays null; both handlers are attached only inside
			// this branch, so they never see a null banner.
			if (!App.IsFullVersion)
			{
				// Visibility starts from the network state at construction; later changes go
				// through CheckBannerVisibility.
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
		#endregion

		#region Methods

		private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			Infrastructure.Helpers.AdmobBannerHelper.CheckBannerVisibility(_banner);
		}

		private void OnCheckAdv()
		{
			Infrastructure.Helpers.AdmobBannerHelper.CheckBannerVisibility(_banner);
		}
		#endregion
	}
}
