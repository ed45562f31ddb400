/*
 * Reads ad unit and store product identifiers once from the application's manifest metadata when
 * constructed, and returns them through simple getters. It also builds store identifiers and links
 * from the package name. The constructor depends on GetApplicationInfo, which picks the overload
 * that matches the running Android version. Every getter then returns the values captured at
 * construction. GoToAppInStore opens the store listing and falls back to a web link when the first
 * launch throws.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using TrainMemory.Core.Services;

namespace TrainMemory.Droid.Services
{
    public class AndroidAppProvider : IAppProvider
    {
        private string _blockAdUnitId;
        private string _interstitialAdUnitId;
        private string _rewardedAdUnitId;
        private string _purchaseProductId;
        private string _subscriptionProductId;
        public AndroidAppProvider()
        {
            var info = GetApplicationInfo();
            // Bundle.GetString returns null for a key missing from the metadata, so that getter
            // then returns null.
            _blockAdUnitId = info.MetaData.GetString("com.google.android.gms.ads.AdBlockUnit_ID");
            _interstitialAdUnitId = info.MetaData.GetString("com.google.android.gms.ads.AdInterstitialUnit_ID");
            _rewardedAdUnitId = info.MetaData.GetString("com.google.android.gms.ads.AdRewardedUnit_ID");
            _purchaseProductId = info.MetaData.GetString("purchaseProduct_ID");
            _subscriptionProductId = info.MetaData.GetString("subscriptionProduct_ID");
        }

        private static ApplicationInfo GetApplicationInfo()
        {
            // From API level 33 (Tiramisu) on, the flags go through ApplicationInfoFlags.Of as a
            // long; older versions use the PackageInfoFlags overload. The MetaData flag is what
            // makes info.MetaData available to the constructor.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
                return Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName, PackageInfoFlags.MetaData)!;
            else
                return Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName, PackageManager.ApplicationInfoFlags.Of((long)PackageInfoFlags.MetaData))!;
        }

        public string GetPurchaseProductId()
        {
            return _purchaseProductId;
        }

        public string GetSubscriptionProductId()
        {
            return _subscriptionProductId;
        }

        public string GetBlockAdUnitId()
        {
            return _blockAdUnitId;
        }

        public string GetInterstitialAdUnitId()
        {
            return _interstitialAdUnitId;
        }

        public string GetRewardedAdUnitId()
        {
            return _rewardedAdUnitId;
        }

        public string GetAppId()
        {
            return Application.Context.PackageName;
        }

        public string GetAppProId()
        {
            // For a package named "com.example.app" this gives "com.example.app.pro".
            return Application.Context.PackageName + ".pro";
        }

        public string GetAppUri()
        {
            // Uses the same web URL form as the fallback in GoToAppInStore.
            return "http://play.google.com/store/apps/details?id=" + GetAppId();
        }

        public void GoToAppInStore(string appId)
        {
            Intent intent;
            try
            {
                // The market scheme needs a store app that can handle it; if starting the activity
                // throws, the catch retries with the web URL.
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appId));
                // NewTask is needed because the activity is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch
            {
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + appId));
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }
    }
}
