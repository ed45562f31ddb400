/*
 * Builds the app by registering types and the language through a bootstrapper, initializing
 * interstitial and rewarded ads with unit ids from the platform provider, and then showing the
 * main page. When the app starts in lite mode, it checks for an active subscription and, if one is
 * found, clears lite mode and reinitializes the main page. Sleep and resume are passed on to
 * whoever has assigned the two handler fields.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TrainMemory.Core.Ioc;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.Views;

namespace TrainMemory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Public delegate fields rather than events, so any holder of App can assign or replace
        /// them.
        /// </summary>
        public EventHandler AppSleep;
        public EventHandler AppResume;

        public App ()
		{
			InitializeComponent();
			//Bootstrap
			new Bootstrapper().RegisterTypes().InitLanguage();
			//Init ad
			string strInterstitialAdUnitsId = DependencyService.Get<IAppProvider>().GetInterstitialAdUnitId();
            string strRewardedAdUnitsId = DependencyService.Get<IAppProvider>().GetRewardedAdUnitId();
            DependencyService.Get<IAdInterstitial>().InitAd(strInterstitialAdUnitsId);
            DependencyService.Get<IAdRewarded>().InitAd(strRewardedAdUnitsId);

			MainPage = new MainPage();
		}

		protected override async void OnStart ()
        {
            // Without lite mode, the subscription check is skipped.
            if (!DependencyService.Get<AppSettings>().IsLite) return;
            //Validate if user bought subscription
            bool isSubscriptionActive = await new Bootstrapper().IsSubscriptionActive();
            if (isSubscriptionActive)
            {
                // IsLite is cleared before ReInit runs; this relies on MainPage still being the
                // instance created in the constructor.
                DependencyService.Get<AppSettings>().IsLite = false;
                (MainPage as MainPage).ReInit();
            }
        }

		protected override void OnSleep ()
        {
            this.AppSleep?.Invoke(this, new EventArgs());
        }

		protected override void OnResume ()
        {
            this.AppResume?.Invoke(this, new EventArgs());
        }
	}
}
