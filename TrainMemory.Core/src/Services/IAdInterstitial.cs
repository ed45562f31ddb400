/*
 * Ad contract: InitAd takes an ad-unit string, while ShowAd takes no callback.
 */
namespace TrainMemory.Core.Services
{
    public interface IAdInterstitial
    {
        void ShowAd();

        void InitAd(string adUnit);
    }
}
