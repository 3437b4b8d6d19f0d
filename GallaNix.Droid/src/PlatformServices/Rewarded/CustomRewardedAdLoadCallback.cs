/*
 * Starts the rewarded flow once loading ends. A loaded ad gets the full-screen callback and is
 * shown at once on the current activity with the reward listener. A null ad or a load failure
 * publishes false on the RewardedAdvResult channel.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using Xamarin.Essentials;
using XamarinForms.Core.Helpers;

namespace GallaNix.Droid.PlatformServices.Rewarded
{
	public sealed class CustomRewardedAdLoadCallback : RewardedAdLoadCallbackHacked
	{
		private RewardedAd _rewardedAd;

		public CustomRewardedAdLoadCallback(RewardedAd rewardedAd)
		{
			_rewardedAd = rewardedAd;
		}

		public override void OnAdLoaded(RewardedAd rewardedAd)
		{
			// The ad passed in replaces the one given to the constructor.
			_rewardedAd = rewardedAd;

			if (_rewardedAd != null)
			{
				_rewardedAd.FullScreenContentCallback = new CustomFullScreenContentCallback(_rewardedAd);
				_rewardedAd.Show(Platform.CurrentActivity, new CustomOnUserEarnedRewardListener(_rewardedAd));
			}
			else
			{
				EventAggregator.Current.SendMessage(EventAggregatorKeys.RewardedAdvResult, false);
			}
		}

		public override void OnAdFailedToLoad(LoadAdError p0)
		{
			EventAggregator.Current.SendMessage(EventAggregatorKeys.RewardedAdvResult, false);
			base.OnAdFailedToLoad(p0);
		}
	}
}
