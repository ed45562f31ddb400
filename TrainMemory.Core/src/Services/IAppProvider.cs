/*
 * Supplies app-level strings through getters (two app IDs, three ad-unit IDs, two product IDs and
 * a URI), plus one store call taking an app ID.
 */
namespace TrainMemory.Core.Services
{
    public interface IAppProvider
    {
        string GetAppId();

        string GetAppProId();

        void GoToAppInStore(string appId);

        string GetBlockAdUnitId();

        string GetInterstitialAdUnitId();

        string GetRewardedAdUnitId();

        string GetPurchaseProductId();

        string GetSubscriptionProductId();

        string GetAppUri();
    }
}
