/*
 * Ad contract whose ShowAd takes an Action callback, unlike IAdInterstitial's ShowAd.
 */
using System;

namespace TrainMemory.Core.Services
{
    public interface IAdRewarded
    {
        void ShowAd(Action rewardedAction);

        void InitAd(string adUnit);
    }
}
