// Stand-in for the Google Mobile Ads SDK: an ad loads at once, a banner or a shown ad prints its
// unit, and a rewarded ad is watched to its end and earns its reward.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Gms.Ads
{
    /// <summary>
    /// Ads load at once inside Load, with no failure path, whereas the SDK loads over the network
    /// and may report onAdFailedToLoad. A rewarded ad always grants its reward right after it is
    /// shown. Each show or banner load only prints its unit and appends it to the lists below,
    /// which are never cleared.
    /// </summary>
    public static class MobileAds
    {
        /// <summary>
        /// The units of the full-screen ads shown, in order.
        /// </summary>
        public static IList<string> ShownAdUnits { get; } = new List<string>();

        /// <summary>
        /// The units of the banners loaded, in order.
        /// </summary>
        public static IList<string> LoadedBannerUnits { get; } = new List<string>();

        public static void Initialize(Context context)
        {
            Console.WriteLine("MobileAds initialized for " + context.PackageName);
        }

        internal static void Show(string kind, string adUnitId)
        {
            Console.WriteLine($"Ad shown: {kind} {adUnitId}");
            ShownAdUnits.Add(adUnitId);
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

    public class AdSize : Java.Lang.Object
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdView : Views.View
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("Banner loaded: " + AdUnitId);
            MobileAds.LoadedBannerUnits.Add(AdUnitId);
        }
    }

    public interface IRewardItem
    {
    }

    public interface IOnUserEarnedRewardListener
    {
        void OnUserEarnedReward(IRewardItem rewardItem);
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract class InterstitialAdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdLoaded(InterstitialAd interstitialAd)
        {
        }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        private readonly string _adUnitId;

        private InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public static void Load(Context context, string adUnitId, AdRequest request, InterstitialAdLoadCallback callback)
        {
            callback.OnAdLoaded(new InterstitialAd(adUnitId));
        }

        public void Show(Activity activity)
        {
            MobileAds.Show("interstitial", _adUnitId);
        }
    }
}

namespace Android.Gms.Ads.Rewarded
{
    public abstract class RewardedAdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdLoaded(RewardedAd rewardedAd)
        {
        }
    }

    public class RewardedAd : Java.Lang.Object
    {
        private readonly string _adUnitId;

        private RewardedAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public static void Load(Context context, string adUnitId, AdRequest request, RewardedAdLoadCallback callback)
        {
            callback.OnAdLoaded(new RewardedAd(adUnitId));
        }

        public void Show(Activity activity, IOnUserEarnedRewardListener listener)
        {
            MobileAds.Show("rewarded", _adUnitId);
            listener.OnUserEarnedReward(new RewardItem());
        }

        private class RewardItem : IRewardItem
        {
        }
    }
}
