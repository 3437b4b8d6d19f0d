using System;
using GallaNix.Areas.Settings.ViewModels;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Settings.Views;

public partial class WidgetSettingsPage : ShellContentPage
{
	private readonly AdvBanner _banner;

	public WidgetSettingsPage()
	{
		InitializeComponent();

		// The full version returns early, so no banner is created and no handler is subscribed;
		// the handlers therefore never see a null _banner.
		if (App.IsFullVersion) return;
		_banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
		{
			IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
			VerticalOptions = LayoutOptions.EndAndExpand,
		};
		// Row 1 of grdRoot; EndAndExpand keeps the banner at the bottom of that row.
		Grid.SetRow(_banner, 1);
		grdRoot.Children.Add(_banner);
		Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
		EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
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
