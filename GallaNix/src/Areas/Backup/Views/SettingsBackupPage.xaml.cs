/*
 * Shows the backup settings page, adding an iOS back button and, outside the full version, an ad
 * banner in grid row 2 that stays visible only with internet access and is rechecked on
 * connectivity changes and check-ad events.
 */
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Backup.Views;

public partial class SettingsBackupPage : ShellContentPage
{
	/// <summary>
	/// Stays null in the full version; the handlers below are wired only when it is set.
	/// </summary>
	private readonly AdvBanner _banner;
	public SettingsBackupPage()
	{
		InitializeComponent();

		if (Device.RuntimePlatform == Device.iOS)
			this.CreateBackButton();
		if (!App.IsFullVersion)
		{
			_banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark);
			// Sets the starting visibility; later changes go through CheckBannerVisibility.
			_banner.IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet;
			Grid.SetRow(_banner, 2);
			grdRoot.Children.Add(_banner);
			Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

			EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
		}
	}

	void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
	{
		_banner.CheckBannerVisibility();
	}

	void OnCheckAdv()
	{
		_banner.CheckBannerVisibility();
	}
}
