/*
 * Hosts the app's flyout shell. It builds one NavigationPage per menu entry, keyed by page name,
 * and shows the start page as Detail. When navigation is requested it swaps Detail for the chosen
 * page. Before a swap it may show a store-review prompt and a fullscreen ad, both paced by a
 * shared skip counter. Game, finish and purchase pages never get either. ReInit re-registers the
 * localizer, then rebuilds the texts, the pages and the menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TrainMemory.Core.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : FlyoutPage
    {
        /// <summary>
        /// Fallback texts, overwritten by Localize on the first InitMenuPages call before any
        /// prompt can be shown.
        /// </summary>
        private string _addReviewCaption = "Memory Games";
        private string _addReviewText = "If you like the application please add positive reviews";
        private string _addReviewButtonOkText = "Add";
        private string _addReviewButtonLaterText = "Later";

        /// <summary>
        /// Starts equal to the threshold so that the first eligible navigation hits the ad branch.
        /// Sequence from 2: ad branch and reset to 0, then 1, then the review prompt while the
        /// counter is 1 (it then becomes 2), then the ad branch again.
        /// </summary>
        private int _interstitialAdSkipped = 2;
        private int _interstitialAdSkippedThreshold = 2;

        /// <summary>
        /// Keys are page class names, so lookups with nameof(...) and NavigateToPage(string) match
        /// these entries.
        /// </summary>
        private readonly Dictionary<string, NavigationPage> _menuPages = new Dictionary<string, NavigationPage>();

        public MainPage()
        {
            InitializeComponent();

            InitMenuPages();

            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            
            Detail = _menuPages[nameof(StartPage)];
        }

        private void InitMenuPages()
        {
            Localize();

            // Cleared so that ReInit can add the same keys again; Dictionary.Add throws on a
            // duplicate key.
            _menuPages.Clear();

            _menuPages.Add("StartPage", new NavigationPage(new StartPage()));
            _menuPages.Add("PurchasePage", new NavigationPage(new PurchasePage()));
            _menuPages.Add("AboutPage", new NavigationPage(new AboutPage()));
            _menuPages.Add("StatisticsPage", new NavigationPage(new StatisticsPage()));
            _menuPages.Add("RulesPage", new NavigationPage(new RulesPage()));
            _menuPages.Add("SubscriptionPage", new NavigationPage(new SubscriptionPage()));
        }

        /// <summary>
        /// Reinitialize page
        /// </summary>
        public void ReInit()
        {
            // Re-register string localizer
            DependencyService.Register<ILocalizer, Localizer>();
            
            // re init pages
            InitMenuPages();

            // Recreate Flyout page (Menu)
            Flyout = new MenuPage();

            // Points Detail at the freshly built start page, because InitMenuPages has just
            // replaced every cached page.
            Detail = _menuPages[nameof(StartPage)];
        }

        /// <summary>
        /// Navigate to page
        /// </summary>
        /// <param name="page">Page name</param>
        public async Task NavigateToPage(string page)
        {
            // if no target page exit
            if (!_menuPages.ContainsKey(page)) return;

            // Get target page
            NavigationPage newPage = _menuPages[page];

            // navigate
            await NavigateToPage(newPage);
        }

        /// <summary>
        /// Navigate to page
        /// </summary>
        public async Task NavigateToPage(NavigationPage newPage)
        {
            // Show ads
            try
            {
                // if add review dialog button pressed
                await ShowAddReview(newPage.RootPage);
                
                // Show fullscreen ads
                ShowInterstitialAd(newPage.RootPage);
            }
            catch { }

            // Only a root page that implements IDisposable is disposed, and only after Detail
            // already shows the new page.
            if (newPage != null)
            {
                // dispose old page
                NavigationPage oldPage = Detail as NavigationPage;
                Detail = newPage;
                var disposableOldPage = oldPage?.RootPage as IDisposable;
                disposableOldPage?.Dispose();

                if (Device.RuntimePlatform == Device.Android) await Task.Delay(100);

                // close
                IsPresented = false;
            }
        }

        /// <summary>
        /// Show add review
        /// </summary>
        private async Task<bool> ShowAddReview(Page page)
        {
            // IsRated comes from a new view model on each call. Accepting sets it and calls Save,
            // which stops the prompt on later navigations.
            UserSettingsViewModel userSettings = new UserSettingsViewModel();
            
            // if user rated then exit
            if (userSettings.IsRated || _interstitialAdSkipped != 1 || IsSkipAdPage(page))
                return false;

            // If want to rate app and leave positive review
            if (await DisplayAlert(_addReviewCaption, _addReviewText,
                _addReviewButtonOkText, _addReviewButtonLaterText))
            {
                // Open app in store to leave review
                OpenAppInStore();

                // Update user settings
                userSettings.IsRated = true;
                userSettings.Save();

                return true;
            }

            // Returned for Later or dismissal. The prompt can appear again the next time the
            // counter cycles back to 1.
            return false;
        }

        /// <summary>
        /// Show fullscreen ads
        /// </summary>
        private void ShowInterstitialAd(Page rootPage)
        {
            if (IsSkipAdPage(rootPage)) return;

            // Compares for equality with the threshold, then resets to 0. With a threshold of 2,
            // two skipped eligible navigations pass between consecutive ad branches.
            if (_interstitialAdSkipped == _interstitialAdSkippedThreshold)
            {
                _interstitialAdSkipped = 0;
                var settings = DependencyService.Get<AppSettings>();
                // The counter is reset even when no ad is shown, so the review prompt keeps the
                // same cadence when IsLite is false.
                if (settings.IsLite)
                    DependencyService.Get<IAdInterstitial>().ShowAd();
            }
            else
            {
                _interstitialAdSkipped++;
            }
        }

        /// <summary>
        /// Open Application In Store
        /// </summary>
        private void OpenAppInStore()
        {
            IAppProvider provider = DependencyService.Get<IAppProvider>();
            // The id from the provider is handed straight back to the same provider to open the
            // store listing.
            provider.GoToAppInStore(provider.GetAppId());
        }

        private bool IsSkipAdPage(Page rootPage)
        {
            // Uses exact type equality, so a subclass of one of these pages is not treated as
            // skipped.
            if (typeof(GuessPictureGamePage) == rootPage.GetType()
                || typeof(GuessWordGamePage) == rootPage.GetType()
                || typeof(GuessShapeGamePage) == rootPage.GetType()
                || typeof(FinishPage) == rootPage.GetType()
                || typeof(PurchasePage) == rootPage.GetType())
                return true;
            return false;
        }

        private void Localize()
        {
            var localize = DependencyService.Get<ILocalizer>();
            // Resource keys are "MainPage." followed by the field name.
            _addReviewButtonLaterText = localize.GetString("MainPage._addReviewButtonLaterText");
            _addReviewButtonOkText = localize.GetString("MainPage._addReviewButtonOkText");
            _addReviewCaption = localize.GetString("MainPage._addReviewCaption");
            _addReviewText = localize.GetString("MainPage._addReviewText");
        }
    }
}
