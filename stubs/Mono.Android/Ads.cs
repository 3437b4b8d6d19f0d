// Stand-in for Xamarin.GooglePlayServices.Ads (Android.Gms.Ads): no ad server; rewarded ads earn only what a test scripts.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Ads.Hack;
using Android.Gms.Ads.Rewarded;
using Android.StandIn;

namespace Android.Gms.Ads
{
    /// <summary>What a rewarded ad load does.</summary>
    public enum RewardedScript
    {
        /// <summary>No ad is available (the default: there is no ad server).</summary>
        FailToLoad,
        /// <summary>The load reports a null ad.</summary>
        LoadNull,
        /// <summary>The ad loads and fails to show.</summary>
        FailToShow,
        /// <summary>The ad is shown and closed without a reward.</summary>
        DismissWithoutReward,
        /// <summary>The ad is shown, the reward is earned, then it is closed.</summary>
        EarnThenDismiss
    }

    /// <summary>The ads side of the device, for a host or a test.</summary>
    public static class AdsHost
    {
        static AdsHost()
        {
            AndroidHost.Resetting += () =>
            {
                Rewarded = RewardedScript.FailToLoad;
                BannerHeight = 50;
                BannerLoadThrows = false;
                Initialized = false;
                RewardedLoads.Clear();
                BannerLoads.Clear();
            };
        }

        /// <summary>The outcome of every rewarded load; FailToLoad unless a test sets it.</summary>
        public static RewardedScript Rewarded { get; set; } = RewardedScript.FailToLoad;

        /// <summary>The height (dp) of an adaptive banner.</summary>
        public static int BannerHeight { get; set; } = 50;

        /// <summary>Makes AdView.LoadAd throw.</summary>
        public static bool BannerLoadThrows { get; set; }

        public static bool Initialized { get; internal set; }

        /// <summary>Ad unit ids of the rewarded loads.</summary>
        public static List<string> RewardedLoads { get; } = new List<string>();

        /// <summary>Ad unit ids of the banner loads.</summary>
        public static List<string> BannerLoads { get; } = new List<string>();
    }

    public static class MobileAds
    {
        public static void Initialize(Context context)
        {
            AdsHost.Initialized = true;
        }
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdError : Java.Lang.Object
    {
        public AdError(int code, string message, string domain)
        {
            Code = code;
            Message = message;
            Domain = domain;
        }

        public int Code { get; }

        public string Message { get; }

        public string Domain { get; }
    }

    public class LoadAdError : AdError
    {
        public LoadAdError(int code, string message, string domain) : base(code, message, domain)
        {
        }
    }

    public class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>An anchored adaptive banner: the given width, AdsHost.BannerHeight high.</summary>
        public static AdSize GetPortraitAnchoredAdaptiveBannerAdSize(Context context, int width)
        {
            return new AdSize(width, AdsHost.BannerHeight);
        }
    }

    /// <summary>A banner; loading records the request and shows nothing.</summary>
    public class AdView : Android.Views.ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest request)
        {
            if (AdsHost.BannerLoadThrows)
                throw new Java.Lang.IllegalStateException("The ad size and ad unit ID must be set before loadAd is called.");

            AdsHost.BannerLoads.Add(AdUnitId);
        }
    }

    public abstract class FullScreenContentCallback : Java.Lang.Object
    {
        public virtual void OnAdShowedFullScreenContent()
        {
        }

        public virtual void OnAdFailedToShowFullScreenContent(AdError adError)
        {
        }

        public virtual void OnAdDismissedFullScreenContent()
        {
        }
    }

    public interface IOnUserEarnedRewardListener
    {
        void OnUserEarnedReward(IRewardItem rewardItem);
    }
}

namespace Android.Gms.Ads.Hack
{
    /// <summary>The load callback of a rewarded ad (the app's binding puts it in this namespace).</summary>
    public abstract class RewardedAdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdLoaded(RewardedAd rewardedAd)
        {
        }

        public virtual void OnAdFailedToLoad(LoadAdError adError)
        {
        }
    }
}

namespace Android.Gms.Ads.Rewarded
{
    public interface IRewardItem
    {
        int Amount { get; }

        string Type { get; }
    }

    /// <summary>A rewarded ad playing out <see cref="AdsHost.Rewarded"/>.</summary>
    public class RewardedAd : Java.Lang.Object
    {
        private readonly RewardedScript _script;

        private RewardedAd(string adUnitId, RewardedScript script)
        {
            AdUnitId = adUnitId;
            _script = script;
        }

        public string AdUnitId { get; }

        public FullScreenContentCallback FullScreenContentCallback { get; set; }

        public static void Load(Context context, string adUnitId, AdRequest adRequest, RewardedAdLoadCallback loadCallback)
        {
            var script = AdsHost.Rewarded;
            AdsHost.RewardedLoads.Add(adUnitId);

            switch (script)
            {
                case RewardedScript.FailToLoad:
                    loadCallback.OnAdFailedToLoad(new LoadAdError(3, "No fill.", "com.google.android.gms.ads"));
                    break;
                case RewardedScript.LoadNull:
                    loadCallback.OnAdLoaded(null);
                    break;
                default:
                    loadCallback.OnAdLoaded(new RewardedAd(adUnitId, script));
                    break;
            }
        }

        public void Show(Activity activity, IOnUserEarnedRewardListener onUserEarnedRewardListener)
        {
            if (_script == RewardedScript.FailToShow)
            {
                FullScreenContentCallback?.OnAdFailedToShowFullScreenContent(new AdError(0, "The ad failed to show.", "com.google.android.gms.ads"));
                return;
            }

            FullScreenContentCallback?.OnAdShowedFullScreenContent();

            if (_script == RewardedScript.EarnThenDismiss)
                onUserEarnedRewardListener.OnUserEarnedReward(new RewardItem());

            FullScreenContentCallback?.OnAdDismissedFullScreenContent();
        }

        private sealed class RewardItem : IRewardItem
        {
            public int Amount => 1;

            public string Type => "reward";
        }
    }
}
