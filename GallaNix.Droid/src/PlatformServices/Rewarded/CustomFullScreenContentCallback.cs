/*
 * Handles the full-screen phase of a rewarded ad. A failed show or a dismissal publishes false on
 * the RewardedAdvResult channel, and a dismissal also disposes the held ad and clears the
 * reference.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using XamarinForms.Core.Helpers;
using XamarinForms.Droid.Helpers;

namespace GallaNix.Droid.PlatformServices.Rewarded
{
	public sealed class CustomFullScreenContentCallback : FullScreenContentCallback
	{
		private RewardedAd _rewardedAd;

		public CustomFullScreenContentCallback(RewardedAd rewardedAd)
		{
			_rewardedAd = rewardedAd;
		}

		public override void OnAdFailedToShowFullScreenContent(AdError p0)
		{
			EventAggregator.Current.SendMessage(EventAggregatorKeys.RewardedAdvResult, false);
			base.OnAdFailedToShowFullScreenContent(p0);
		}

		public override void OnAdDismissedFullScreenContent()
		{
			EventAggregator.Current.SendMessage(EventAggregatorKeys.RewardedAdvResult, false);
			_rewardedAd?.Dispose();
			_rewardedAd = null;
		}
	}
}
