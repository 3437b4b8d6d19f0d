/*
 * Base callback for rewarded-ad loads. Its overrides only forward to RewardedAdLoadCallback, and
 * subclasses add the behaviour.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.Hack;
using Android.Gms.Ads.Rewarded;

namespace GallaNix.Droid.PlatformServices.Rewarded
{
	public class RewardedAdLoadCallbackHacked : RewardedAdLoadCallback
	{
		public override void OnAdLoaded(RewardedAd rewardedAd)
		{
			base.OnAdLoaded(rewardedAd);
		}

		public override void OnAdFailedToLoad(LoadAdError p0)
		{
			base.OnAdFailedToLoad(p0);
		}
	}
}
