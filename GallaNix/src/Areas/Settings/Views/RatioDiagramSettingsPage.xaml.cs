using GallaNix.Infrastructure.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;

namespace GallaNix.Areas.Settings.Views {
    public partial class RatioDiagramSettingsPage : XamarinForms.Core.Views.ShellContentPage {
    	/// <summary>
    	/// Stays null in the full version.
    	/// </summary>
    	readonly AdvBanner _banner;
    	
    	public RatioDiagramSettingsPage()
    	{
    		InitializeComponent();
    		if (Device.RuntimePlatform == Device.iOS)
    		{
    			this.CreateBackButton();
    		}
    		
    		if (!App.IsFullVersion)
    		{
    			// Starts visible only with internet access; the two handlers below recheck it
    			// afterwards.
    			_banner = new AdvBanner(AdMobKeys.BannerKey, GallaNix.Resources.ColorsNew.GrayPageBackgroundLight, GallaNix.Resources.ColorsNew.PageBackgroundDark)
				{
					IsVisible = Connectivity.NetworkAccess == NetworkAccess.Internet,
					VerticalOptions = LayoutOptions.EndAndExpand
				};
    		
				Grid.SetRow(_banner, 1);
				grdRoot.Children.Add(_banner);
    		
				// Both handlers are attached only here, where the banner exists, so they never
				// receive a null _banner.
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
    }
}
