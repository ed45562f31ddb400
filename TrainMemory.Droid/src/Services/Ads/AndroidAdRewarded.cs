/*
 * Keeps at most one rewarded ad ready and acts as its own load callback and reward listener.
 * InitAd sets the ad unit and starts the first load. ShowAd shows the held ad and starts the next
 * load.
 */
using System;
using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using TrainMemory.Core.Services;
using Xamarin.Essentials;

namespace TrainMemory.Droid.Services.Ads
{
    /// <summary>
    /// Keeps one rewarded ad loaded; the caller's action runs when the reward is earned.
    /// </summary>
    public class AndroidAdRewarded : RewardedAdLoadCallback, IAdRewarded, IOnUserEarnedRewardListener
    {
        private string _adUnit;
        private RewardedAd _rewardedAd;
        private Action _rewardedAction;

        public void InitAd(string adUnit)
        {
            _adUnit = adUnit;
            LoadAd();
        }

        public void ShowAd(Action rewardedAction)
        {
            if (_rewardedAd == null)
            {
                // With no ad ready, the caller's action is not run at all.
                LoadAd();
                return;
            }
            var rewardedAd = _rewardedAd;
            _rewardedAd = null;
            // Only the latest action is kept, so a reward always runs the action of the most
            // recent show.
            _rewardedAction = rewardedAction;
            rewardedAd.Show(Platform.CurrentActivity, this);
            LoadAd();
        }

        public override void OnAdLoaded(RewardedAd rewardedAd)
        {
            _rewardedAd = rewardedAd;
        }

        public void OnUserEarnedReward(IRewardItem rewardItem)
        {
            // Runs only when the SDK reports a reward. An ad closed before that leaves the action
            // unrun.
            _rewardedAction?.Invoke();
        }

        private void LoadAd()
        {
            RewardedAd.Load(Application.Context, _adUnit, new AdRequest.Builder().Build(), this);
        }
    }
}
