/*
 * Renders the cross-platform AdvBanner as a native AdView. The view is created once, with an
 * anchored adaptive size for the screen width and the element's ad unit id. An ad request is then
 * loaded and the element's HeightRequest is set to the ad's height. If loading throws, the error
 * is logged and the height is set to 0, so the banner takes no space.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Droid.Renderers;
using System;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamarinForms.Core.Controls;

namespace GallaNix.Droid.Renderers
{
	public sealed class AdvBannerRenderer : ViewRenderer<AdvBanner, AdView>
	{
		private AdView _adView;

		public AdvBannerRenderer(Context context) : base(context)
		{ }

		protected override void OnElementChanged(ElementChangedEventArgs<AdvBanner> e)
		{
			base.OnElementChanged(e);

			if (Control is null)
			{
				_adView = new AdView(Context)
				{
					AdSize = AdSize.GetPortraitAnchoredAdaptiveBannerAdSize(Context, (int)(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density)),
					LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
					AdUnitId = Element.AdUnitId
				};

				SetNativeControl(_adView);
			}

			var newInstance = e.NewElement;

			if (newInstance != null)
			{
				try
				{
					_adView.LoadAd(AdvHelper.GetRequest());
					newInstance.HeightRequest = _adView.AdSize.Height;
				}
				catch (Exception ex)
				{
					FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
					newInstance.HeightRequest = 0;
				}
			}
		}

		private int GetSmartBannerDpHeight()
		{
			var dpHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;

			if (dpHeight <= 400)
				return 32;

			else if (dpHeight <= 720)
				return 50;

			else
				return 90;
		}
	}
}
