/*
 * Starts the Android app. The activity initializes Xamarin.Essentials and Forms, registers the
 * Android implementations of the core service interfaces with DependencyService and initializes
 * the ads SDK. It then hands control to the shared App.
 */
using Android.App;
using Android.Gms.Ads;
using Android.OS;
using TrainMemory.Core.Services;
using TrainMemory.Core.Services.Billing;
using TrainMemory.Droid.Services;
using TrainMemory.Droid.Services.Ads;
using TrainMemory.Droid.Services.Billing;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TrainMemory.Droid
{
    [Activity(Name = "trainmemory.droid.MainActivity", Label = "Memory Games", Icon = "@drawable/app_icon",
        Theme = "@style/MainTheme", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // Registration comes before LoadApplication, so the App's code can resolve these
            // services from its first page.
            DependencyService.Register<IAppProvider, AndroidAppProvider>();
            DependencyService.Register<IFileSystem, AndroidFileSystem>();
            DependencyService.Register<IBillingService, AndroidBillingService>();
            DependencyService.Register<IAdInterstitial, AndroidAdInterstitial>();
            DependencyService.Register<IAdRewarded, AndroidAdRewarded>();

            // The ads SDK is initialized before the App's pages create their banners.
            MobileAds.Initialize(this);

            LoadApplication(new App());
        }
    }
}
