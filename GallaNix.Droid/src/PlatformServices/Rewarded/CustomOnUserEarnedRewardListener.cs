/*
 * Publishes true on the RewardedAdvResult channel when the user earns the reward. It then disposes
 * the held ad and drops the reference, so a later call won't dispose it again.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using Java.Lang;
using XamarinForms.Core.Helpers;

namespace GallaNix.Droid.PlatformServices.Rewarded
{
	public sealed class CustomOnUserEarnedRewardListener : Object, IOnUserEarnedRewardListener
	{
		private RewardedAd _rewardedAd;

		public CustomOnUserEarnedRewardListener(RewardedAd rewardedAd)
		{
			_rewardedAd = rewardedAd;
		}

		public void OnUserEarnedReward(IRewardItem p0)
		{
			EventAggregator.Current.SendMessage(EventAggregatorKeys.RewardedAdvResult, true);
			_rewardedAd?.Dispose();
			_rewardedAd = null;
		}
	}
}
