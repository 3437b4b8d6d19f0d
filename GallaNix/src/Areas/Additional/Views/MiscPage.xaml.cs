using System;
using Xamarin.Essentials;
using Xamarin.Forms;

using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;

using GallaNix.Resources;

using GallaNix.Infrastructure.Helpers;

using XamarinForms.Core.Views;

namespace GallaNix.Areas.Additional.Views
{
	public partial class MiscPage : ShellContentPage
	{
		/// <summary>
		/// Null in the full version; it is created and subscribed only when App.IsFullVersion is
		/// false, so every use is reached only after that check passed.
		/// </summary>
		readonly AdvBanner _banner;

		public MiscPage()
		{
			InitializeComponent();
			BindableLayout.SetItemTemplate(stkChildren, new DataTemplate(CreateChildItemView));
			if (!App.IsFullVersion)
			{
				// Initial visibility reflects the network state at construction; later changes are
				// applied by CheckBannerVisibility.
				_banner = new AdvBanner(AdMobKeys.BannerKey, ColorsNew.GrayPageBackgroundLight, ColorsNew.PageBackgroundDark)
				{ IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet };
				// Row 1 of grdRoot places the banner below the page content.
				Grid.SetRow(_banner, 1);
				grdRoot.Children.Add(_banner);
				Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
				EventAggregator.Current.Subscribe(EventAggregatorKeys.CheckAdvKey, OnCheckAdv);
			}
		}

		/// <summary>
		/// Both handlers pass _banner, which is non-null because they are attached only in the
		/// free-version branch.
		/// </summary>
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
